/*
 * Models one row header of the map calibration grid; its decimal value lives in the model's
 * ValueDivided. The Value setter runs in order: the last header may hand the value to the parent's
 * row recalculation command, other edits are rounded and kept between their neighbours within 1 to
 * 25, the first header is pinned to 1, and a real change is reported to the parent and written to
 * the model, and then the table is reset.
 */
using System;
using System.Linq;
using Aura.Core.Common.Interfaces;
using Aura.Core.MVVM;
using Aura.Installation.Resources;
using Aura.Installation.ViewModels.Steps;

namespace Aura.Installation.Models.Correction
{
    /// <summary>
    /// Fuel map row header model.
    /// </summary>
    public class FuelMapRowHeader : AuraViewModel
    {
        /// <summary>
        /// Raw assigned value, kept before validation or pinning so that the 10 to 25 check sees
        /// what was asked for.
        /// </summary>
        decimal newValue = 0;
        #region Fields

        private double _rowHeight;
        private double _fontSize;
        /// <summary>
        /// Cleared on the last header's recalculation path and never set back to true here, so from
        /// then on that instance skips ValidateValue and gets the 10 to 25 check instead.
        /// </summary>
        private bool needValidateValue = true;

        #endregion
        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="FuelMapRowHeader"/> class.
        /// </summary>
        /// <param name="model">The <see cref="IEcuParameter"/> model.</param>
        /// <exception cref="ArgumentNullException"><paramref name="model"/> is <see langword="null"/>.</exception>
        public FuelMapRowHeader(IEcuParameter model)
        {
            if (model == null) throw new ArgumentNullException("model");
            Model = model;
        }

        #endregion
        #region Public Properties

        /// <summary>
        /// Gets the <see cref="IEcuParameter"/> model.
        /// </summary>
        public IEcuParameter Model { get; private set; }

        /// <summary>
        /// Gets or sets the height of the row.
        /// </summary>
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

        /// <summary>
        /// Gets or sets the font size.
        /// </summary>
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

        /// <summary>
        /// Gets or sets the parent view model.
        /// </summary>
        /// <value>
        /// The parent.
        /// </value>
        public MapCalibrationViewModel Parent { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public decimal Value
        {
            get { return Model.ValueDivided; }
            set
            {
                newValue = value;
                // Only the last header reaches here, and only outside a recalculation; both
                // branches mark the value as not needing neighbour validation.
                if (Parent.RowHeaders.LastOrDefault() == this && Parent.IsRecalculating == false)
                {
                    if( Parent.RecalculateRowHeadersCommand.CanExecute(value) )
                    {
                        Parent.RecalculateRowHeadersCommand.Execute(value);
                        needValidateValue = false;
                    }
                    else
                    {
                        needValidateValue = false;
                    }

                    // Kept for the tooltip below; this setter does not touch the OldValue of the
                    // other headers.
                    OldValue = Model.ValueDivided;

                }

                if (Parent.IsRecalculating == false && needValidateValue == true)
                {
                    value = ValidateValue(value);
                }

                if(Parent.RowHeaders.FirstOrDefault() == this && Parent.IsRecalculating == false)
                {
                    value = 1;
                }

                // When validation was skipped, a raw value outside 10 to 25 reverts to the stored
                // value, so nothing below changes; e.g. assigning 30 to the last header leaves it
                // as it was.
                if (newValue < 10 && needValidateValue == false)
                {
                    value = Model.ValueDivided;
                }
                else if (newValue > 25 && needValidateValue == false)
                {
                    value = Model.ValueDivided;
                }

                // Marked dirty on any change, then cleared if the value returns to OldValue; this
                // second check must come after the first.
                if (value != Model.ValueDivided)
                {
                    IsDirty = true;
                    Tooltip = string.Format("{0}: {1}", Resources.Strings.OldValue, OldValue);
                }

                if ( value == OldValue )
                {
                    IsDirty = false;
                    Tooltip = null;
                }

                if (value != Model.ValueDivided)
                {
                    // Reported before the model write, so the old-value argument still holds the
                    // previous ValueDivided.
                    Parent.OnMapRowChanged(Model.Key, string.Format("{0}", value),
                                string.Format("{0}", Model.ValueDivided), Model.Group);
                    Model.ValueDivided = value;
                    if (Parent.EcuControlService.CanQuery == false)
                    {
                        DriverProfileService.UpdateProfileParameters(new IEcuParameter[] { Model });
                    }
                    OnPropertyChanged(() => Value);
                    Parent.ResetTableValues();
                    
                }
            }
        }

        /// <summary>
        /// Gets or sets the tooltip to be show.
        /// </summary>
        public string Tooltip { get; set; }

        /// <summary>
        /// Gets or sets the old value.
        /// </summary>
        public decimal OldValue { get; set; }

        /// <summary>
        /// Indicate whether the value was recalculated.
        /// </summary>
        public bool IsDirty { get; set; }

        #endregion
        #region Private Methods

        /// <summary>
        /// Rounds to one decimal (decimal Math.Round rounds midpoints to even, so 2.25 becomes
        /// 2.2), keeps headers strictly increasing by index at least 0.1 apart, then clamps to
        /// 1..25; e.g. with neighbours 5.0 and 6.0, an input of 6.04 rounds to 6.0, meets the lower
        /// neighbour and becomes 5.9.
        /// </summary>
        private decimal ValidateValue(decimal value)
        {
            value = Math.Round(value, 1);

            var index = Parent.RowHeaders.IndexOf(this);
            if (index > 0)
            {
                var upper = Parent.RowHeaders[index - 1].Value;
                if (upper >= value)
                {
                    value = upper + 0.1M;
                }
            }
            if (index + 1 < Parent.RowHeaders.Count)
            {
                var lower = Parent.RowHeaders[index + 1].Value;
                if (value >= lower)
                {
                    value = lower - 0.1M;
                }
            }

            if (value < 1)
            {
                return 1;
            }

            if (value > 25)
            {
                return 25;
            }

            return value;
        }

        public void Invalidate()
        {
            // An empty property name is the INotifyPropertyChanged convention for all properties
            // changing.
            OnPropertyChanged(string.Empty);
        }
        #endregion
    }
}
