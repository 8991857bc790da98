using System;
using System.Collections.Generic;
using Aura.Core.Common.Interfaces;
using Aura.Core.Models;
using Aura.Core.MVVM;

namespace Aura.Installation.ViewModels
{
    /// <summary>
    /// One row of the ECU changes list: a parameter whose value in the driver profile (Model, the
    /// value written to the unit when chosen) differs from the unit's (EcuModel). Exactly one of
    /// the two is chosen: IsSelected takes the profile's value, IsDeSelected keeps the unit's.
    /// Children are rows written together with this one; they follow its choice.
    /// </summary>
    public class DifferenceParameterViewModel : BaseViewModel
    {
        private bool _isSelected;
        private bool _isVisible = true;
        private bool _isEnabledCheckBox = true;

        /// <param name="model">The profile's parameter (Item1 of a change).</param>
        /// <param name="ecuModel">The unit's parameter (Item2 of a change).</param>
        /// <param name="valveType">The injector type of the saved parameters, if any.</param>
        /// <param name="valveVersion">The injector version of the saved parameters, if any.</param>
        public DifferenceParameterViewModel(IEcuParameter model, IEcuParameter ecuModel, IEcuParameter valveType, IEcuParameter valveVersion)
        {
            if (model == null) throw new ArgumentNullException(nameof(model));
            if (ecuModel == null) throw new ArgumentNullException(nameof(ecuModel));
            Model = model;
            EcuModel = ecuModel;
            Children = new List<DifferenceParameterViewModel>();
        }

        /// <summary>
        /// The profile's parameter: the value written to the unit when the row is selected.
        /// </summary>
        public IEcuParameter Model { get; }

        /// <summary>
        /// The unit's parameter: the value kept when the row is deselected.
        /// </summary>
        public IEcuParameter EcuModel { get; }

        public string Key => Model.Key;

        /// <summary>
        /// Id of the parameter this one belongs to (pdsvarst ids, as the unit's parameter carries them).
        /// </summary>
        public int? Parentid => EcuModel.Parentid;

        /// <summary>
        /// The profile's raw value.
        /// </summary>
        public long Value => Model.Value;

        public string Title => TranslationResource.GetValue(EcuModel.Title);

        public string GroupName => TranslationResource.GetValue(Model.Group);

        /// <summary>
        /// The unit's value as shown.
        /// </summary>
        public string EcuValueText => Format(EcuModel);

        /// <summary>
        /// The profile's value as shown.
        /// </summary>
        public string ValueText => Format(Model);

        public IList<DifferenceParameterViewModel> Children { get; }

        /// <summary>
        /// Invoked with Key whenever the choice changes, so that linked rows can follow.
        /// </summary>
        public Action<string> ChangeSelection { get; set; }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                _isVisible = value;
                OnPropertyChanged(() => IsVisible);
            }
        }

        /// <summary>
        /// False when another row decides this row's choice.
        /// </summary>
        public bool IsEnabledCheckBox
        {
            get { return _isEnabledCheckBox; }
            set
            {
                _isEnabledCheckBox = value;
                OnPropertyChanged(() => IsEnabledCheckBox);
            }
        }

        /// <summary>
        /// The profile's value is chosen (written to the unit).
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set { Select(value); }
        }

        /// <summary>
        /// The unit's value is chosen (kept).
        /// </summary>
        public bool IsDeSelected
        {
            get { return !_isSelected; }
            set { Select(!value); }
        }

        private void Select(bool selected)
        {
            if (_isSelected == selected)
            {
                return;
            }

            _isSelected = selected;
            foreach (var child in Children)
            {
                child.IsSelected = selected;
            }

            OnPropertyChanged(() => IsSelected);
            OnPropertyChanged(() => IsDeSelected);
            ChangeSelection?.Invoke(Key);
        }

        private static string Format(IEcuParameter parameter)
        {
            return parameter.ValueDivided.ToString(parameter.StringFormat);
        }
    }
}
