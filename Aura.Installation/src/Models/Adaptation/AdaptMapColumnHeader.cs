/*
 * Represents one column header of the adaptation map as a view-model over an ECU parameter,
 * exposing its divided value as an integer plus layout properties for the header cell. Setting
 * Value on the last header first asks the parent AdaptationViewModel to recalculate the column
 * headers. Outside a recalculation, the value is then snapped to a hundred step, kept between its
 * neighbours and bounded to 600..9000. A changed value is reported to the parent with old and new
 * text before it is written to the model, and is saved to the local driver profile when the ECU
 * cannot be queried. Parent must be assigned before Value is set, since the setter dereferences
 * it.
 */
namespace Aura.Installation.Models.Adaptation
{
    using System;
    using System.Linq;
    using Aura.Core.Common.Interfaces;
    using Aura.Core.MVVM;
    using ViewModels.Steps;
    using Strings = Aura.Installation.Resources.Strings;

    public class AdaptMapColumnHeader : AuraViewModel
    {
        private double _fontSize;
        private double _columnWidth;
        private double _columnHeight;
        private double _columnAngle = -90;

        public AdaptMapColumnHeader(IEcuParameter model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            Model = model;
        }

        public IEcuParameter Model { get; }
        public AdaptationViewModel Parent { get; set; }

        public new int Value
        {
            get
            {
                // Truncates the model's divided value to int, so any fraction in the model value
                // is not shown.
                return (int)Model.ValueDivided;
            }

            set
            {
                // Only the last header starts the parent's recalculation, and only while no
                // recalculation is already running.
                if (Parent.AdaptColumnHeaders.LastOrDefault() == this &&
                    !Parent.IsRecalculating &&
                    Parent.RecalculateColumnHeadersCommand.CanExecute(value))
                {
                    Parent.RecalculateColumnHeadersCommand.Execute(value);
                }

                // Values written during a recalculation skip validation and are stored as given.
                if (!Parent.IsRecalculating)
                {
                    value = ValidateValue(value);
                }

                // A value that differs from the model marks the header dirty. A value equal to
                // OldValue clears the flag again, even if this check has just set it.
                if (value != Model.ValueDivided)
                {
                    IsDirty = true;
                    Tooltip = $"{Strings.OldValue}: {OldValue.ToString()}";
                }

                if (value == OldValue)
                {
                    IsDirty = false;
                    Tooltip = null;
                }

                // The parent is notified before the model is written, so the old text still holds
                // the previous value.
                if (value != Model.ValueDivided)
                {
                    Parent.OnAdaptMapRowChanged(Model.Key, $"{value}", $"{Model.ValueDivided}", Model.Group);
                    Model.ValueDivided = value;
                    OnPropertyChanged(() => Value);

                    if (!Parent.EcuControlService.CanQuery)
                    {
                        // update local profile
                        DriverProfileService.UpdateProfileParameters(new IEcuParameter[] { Model });
                    }
                }
            }
        }

        public double FontSize
        {
            get { return _fontSize; }
            set
            {
                _fontSize = value;
                OnPropertyChanged(() => FontSize);
            }
        }

        public double ColumnAngle
        {
            get { return _columnAngle; }
            set
            {
                _columnAngle = value;
                OnPropertyChanged(() => ColumnAngle);
            }
        }

        public double ColumnWidth
        {
            get { return _columnWidth; }
            set
            {
                _columnWidth = value;
                OnPropertyChanged(() => ColumnWidth);
            }
        }

        public double ColumnHeight
        {
            get { return _columnHeight; }
            set
            {
                _columnHeight = value;
                OnPropertyChanged(() => ColumnHeight);
            }
        }

        public int OldValue { get; set; }
        public string Tooltip { get; set; }
        public bool IsDirty { get; set; }

        /// <summary>
        /// Inputs of 100 or less are taken as hundreds, so 25 becomes 2500, and 2549 then rounds to
        /// 2500. The neighbour checks keep values strictly increasing: a previous header of 3000
        /// lifts 2500 to 3100. The final 600..9000 clamp overrides the neighbour result.
        /// </summary>
        private int ValidateValue(int value)
        {
            if (value <= 100)
            {
                value = value * 100;
            }

            value = (int)(Math.Round(value / 100.0, 0) * 100);

            var idx = Parent.AdaptColumnHeaders.IndexOf(this);
            if (idx > 0)
            {
                var prevValue = Parent.AdaptColumnHeaders[idx - 1].Value;
                if (prevValue >= value)
                {
                    value = prevValue + 100;
                }
            }

            if (idx + 1 < Parent.AdaptColumnHeaders.Count)
            {
                var nextValue = Parent.AdaptColumnHeaders[idx + 1].Value;
                if (value >= nextValue)
                {
                    value = nextValue - 100;
                }
            }

            if (value < 600)
            {
                return 600;
            }

            if (value > 9000)
            {
                return 9000;
            }

            return value;
        }

        /// <summary>
        /// An empty property name tells WPF bindings that every property changed. This also
        /// refreshes Tooltip and IsDirty, whose auto-properties raise no notification of their own.
        /// </summary>
        public void Invalidate()
        {
            OnPropertyChanged(string.Empty);
        }
    }
}
