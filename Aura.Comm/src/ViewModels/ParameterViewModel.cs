/*
 * Base view model wrapping one IEcuParameter. Most properties read straight through to the model,
 * and the settable ones write back to it and then raise a change notification. Value maps to the
 * model's ValueDivided and is virtual, so subclasses can act on each read. Refresh re-raises its
 * notification when the model changed without a setter call. View-only state (visibility,
 * highlight, error, order, extra data and height) lives in fields here, not in the model.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using Aura.Core.Common.Interfaces;
using Aura.Core.MVVM;
using Aura.Core.Properties;

namespace Aura.Comm.ViewModels
{
    public abstract class ParameterViewModel : BaseViewModel, ISortable
    {
        private Visibility _visibility;
        private bool _isHighlighted;
        private bool _hasError;
        private int _order;
        private bool _isPartialHighlighted;
        private object _additionalData;

        private double _mainWidgetsHeight = 60;

        protected ParameterViewModel([NotNull] IEcuParameter model)
        {
            if (model == null)
            {
                // Rejecting null here lets every other member dereference Model without its own
                // check. The setter is private, so derived classes cannot replace the instance
                // given here.
                throw new ArgumentNullException("model");
            }

            Model = model;
        }

        public string Title
        {
            get
            {
                return Model.Title;
            }

            set
            {
                // The model is updated before the notification, so a handler that reads Title on
                // the event sees the new text.
                Model.Title = value;
                OnPropertyChanged(() => Title);
            }
        }

        public int Id {
            get {
                return Model.Id;
            }
        }

        public virtual decimal Value
        {
            get
            {
                // No copy is kept. Each read goes to ValueDivided, so model changes show on the
                // next read or after Refresh.
                return Model.ValueDivided;
            }

            set
            {
                Model.ValueDivided = value;
                OnPropertyChanged(() => Value);
            }
        }

        public string Tooltip {
            // Tooltip, Icon, Minimum, Warning and Key are read-only here. Only Title, Value,
            // StringFormat and Maximum are written back to the model.
            get {
                return Model.Tooltip;
            }
        }

        public string StringFormat {
            get {
                return Model.StringFormat;
            }
            set {
                Model.StringFormat = value;
                OnPropertyChanged(()=>StringFormat);
            }
        }

        public string Icon {
            get {
                return Model.Icon;
            }
        }

        public decimal Minimum {
            get {
                return Model.Minimum;
            }
        }

        public decimal Maximum {
            get {
                return Model.Maximum;
            }
            set {
                Model.Maximum = value;
                OnPropertyChanged(()=>Maximum);
            }
        }

        public decimal Warning {
            get {
                return Model.Warning;
            }
        }

        public IEcuParameter Model { get; private set; }

        public string Key {
            get {
                return Model.Key;
            }
        }

        public int Order {
            get {
                // Order is held in this view model, not in the model, so it is not shared with
                // other view models built for the same parameter.
                return _order;
            }
            set {
                _order = value;
                OnPropertyChanged(()=>Order);
            }
        }

        public Visibility Visibility
        {
            get { return _visibility; }

            set
            {
                _visibility = value;
                OnPropertyChanged(() => Visibility);
            }
        }

        public bool IsVisible
        {
            get
            {
                // Hidden counts as not visible: only Visibility.Visible gives true.
                return Visibility == Visibility.Visible;
            }

            set {
                // Setting IsVisible goes through Visibility, so both notifications fire. Setting
                // Visibility directly raises only its own, so bindings on IsVisible are not told.
                Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                OnPropertyChanged(()=>IsVisible);
            }
        }

        public virtual bool IsHighlighted
        {
            get { return _isHighlighted; }
            set
            {
                _isHighlighted = value;
                if (value)
                {
                    // Highlighting clears the error flag. Setting HasError to true does not clear
                    // IsHighlighted, so both end up true if they are set in that order.
                    HasError = false;
                }

                OnPropertyChanged(() => IsHighlighted);
            }
        }

        public virtual bool IsPartialHighlight
        {
            get { return _isPartialHighlighted; }
            set
            {
                _isPartialHighlighted = value;
                OnPropertyChanged(() => IsPartialHighlight);
            }
        }

        public virtual bool HasError
        {
            get { return _hasError; }
            set
            {
                _hasError = value;
                OnPropertyChanged(() => HasError);
            }
        }

        public object AdditionalData
        {
            get
            {
                return _additionalData;
            }
            set
            {
                _additionalData = value;
                OnPropertyChanged(() => AdditionalData);
            }
        }

        public double MainWidgetsHeight
        {
            get
            {
                return _mainWidgetsHeight;
            }
            set
            {
                _mainWidgetsHeight = value;
                OnPropertyChanged(() => MainWidgetsHeight);
            }
        }

        public void Refresh()
        {
            // Only Value's notification is raised. In the injector subclasses the re-read of Value
            // also refreshes IsPartialHighlight.
            OnPropertyChanged(() => Value);
        }
    }
}
