/*
 * Models one row header of the adaptation map over an ECU parameter, holding a decimal axis value
 * with two decimals. The Value setter sets the OldValue baseline for the first and last headers
 * and validates input against the neighbouring headers. It also keeps the first header at its
 * model value outside recalculation and caps the last header at 2.5. A changed value is reported
 * to the parent AdaptationViewModel before it is written to the model, and is saved to the local
 * driver profile when the ECU cannot be queried.
 */
namespace Aura.Installation.Models.Adaptation
{
    using System;
    using System.Linq;
    using Aura.Core.Common.Interfaces;
    using Aura.Core.MVVM;
    using ViewModels.Steps;
    using Strings = Aura.Installation.Resources.Strings;

    public class AdaptMapRowHeader : AuraViewModel
    {
        /// <summary>
        /// Raw input from before validation. The last-header cap tests this value, so typing 3.0
        /// there yields 2.5 whatever validation produced.
        /// </summary>
        private decimal newValue;
        private double _rowHeight;
        private double _fontSize;
        private decimal _value;

        public AdaptMapRowHeader(IEcuParameter model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            Model = model;
        }

        public IEcuParameter Model { get; }
        
        public double RowHeight
        {
            get
            {
                return _rowHeight;
            }

            set
            {
                _rowHeight = value;
                OnPropertyChanged(() => RowHeight);
            }
        }

        public double FontSize
        {
            get
            {
                return _fontSize;
            }

            set
            {
                _fontSize = value;
                OnPropertyChanged(() => FontSize);
            }
        }

        public AdaptationViewModel Parent { get; set; }

        public new decimal Value
        {
            get
            {
                return Model.ValueDivided;
            }

            set
            {
                _value = value;
                OnPropertyChanged(() => Value);
                newValue = value;
                OnPropertyChanged(() => Value);
                // The last header's baseline is refreshed from the model on each edit outside
                // recalculation; the first header's baseline is refreshed on every set.
                if (Parent.AdaptRowHeaders.LastOrDefault() == this &&
                    !Parent.IsRecalculating)
                {
                    OldValue = Model.ValueDivided;
                }

                if (Parent.AdaptRowHeaders.FirstOrDefault() == this)
                {
                    OldValue = Model.ValueDivided;
                }

                value = ValidateValue(value);

                // Outside recalculation, the first header discards the input and keeps its model
                // value.
                if (Parent.AdaptRowHeaders.FirstOrDefault() == this &&
                    !Parent.IsRecalculating)
                {
                    value = Model.ValueDivided;
                }

                if (Parent.AdaptRowHeaders.LastOrDefault() == this &&
                    newValue > new decimal(2.5))
                {
                    value = new decimal(2.5);
                }

                if (value != Model.ValueDivided)
                {
                    IsDirty = true;
                    Tooltip = $"{Strings.OldValue}: {OldValue.ToString()}";
                }

                // A value equal to OldValue clears the dirty flag, even if the check above has
                // just set it.
                if (value == OldValue)
                {
                    IsDirty = false;
                    Tooltip = null;
                }

                // The parent is told the new and previous text before the model is overwritten.
                if (value != Model.ValueDivided)
                {
                    Parent.OnAdaptMapRowChanged(Model.Key, $"{value}", $"{Model.ValueDivided}", Model.Group);
                    Model.ValueDivided = value;

                    if (!Parent.EcuControlService.CanQuery)
                    {
                        // update local profile
                        DriverProfileService.UpdateProfileParameters(new IEcuParameter[] { Model });
                    }
                    OnPropertyChanged(() => Value);
                }
            }
        }

        public string Tooltip { get; set; }
        public decimal OldValue { get; set; }
        public bool IsDirty { get; set; }

        /// <summary>
        /// Rounds to two decimals, e.g. 1.234 to 1.23, then keeps the value 0.01 above the previous
        /// header and 0.01 below the next. For example, 0.45 after a previous 0.50 becomes 0.51. A
        /// negative result returns 0.06, not 0.
        /// </summary>
        private decimal ValidateValue(decimal value)
        {
            value = Math.Round(value, 2);

            var idx = Parent.AdaptRowHeaders.IndexOf(this);
            if (idx > 0)
            {
                var prevValue = Parent.AdaptRowHeaders[idx - 1].Value;
                if (prevValue >= value)
                {
                    value = prevValue + new decimal(0.01);
                }
            }

            if (idx + 1 < Parent.AdaptRowHeaders.Count)
            {
                var nextValue = Parent.AdaptRowHeaders[idx + 1].Value;
                if (value >= nextValue)
                {
                    value = nextValue - new decimal(0.01);
                }
            }

            if (value < 0)
            {
                return new decimal(0.06);
            }

            return value;
        }

        /// <summary>
        /// Signals that every property changed. This also refreshes Tooltip and IsDirty, whose
        /// auto-properties raise no notification of their own.
        /// </summary>
        public void Invalidate()
        {
            OnPropertyChanged(string.Empty);
        }
    }
}
