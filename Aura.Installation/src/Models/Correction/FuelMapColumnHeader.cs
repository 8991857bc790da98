using System;
using System.Linq;
using Aura.Core.Common.Interfaces;
using Aura.Core.MVVM;
using Aura.Installation.ViewModels.Steps;

namespace Aura.Installation.Models.Correction
{
    /// <summary>
    /// Fuel map column header model.
    /// </summary>
    public class FuelMapColumnHeader : AuraViewModel
    {
        #region Fields

        private double _fontSize;
        private double _columnWidth;
        private double _columnHeight;
        private double _columnAngle = -90;

        #endregion
        /// <summary>
        /// Initializes a new instance of the <see cref="FuelMapColumnHeader"/> class.
        /// </summary>
        /// <param name="model">The <see cref="IEcuParameter"/> model.</param>
        /// <exception cref="ArgumentNullException"><paramref name="model"/> is <see langword="null"/>.</exception>
        public FuelMapColumnHeader(IEcuParameter model)
        {
            if (model == null) throw new ArgumentNullException("model");
            Model = model;
        }
        #region Public Properties

        /// <summary>
        /// Gets the <see cref="IEcuParameter"/> model.
        /// </summary>
        public IEcuParameter Model { get; private set; }

        /// <summary>
        /// Gets or sets the parent view model.
        /// </summary>
        /// <value>
        /// The parent.
        /// </value>
        public MapCalibrationViewModel Parent { get; set; }

        /// <summary>
        /// Gets or sets value.
        /// The recalculation is performed if the last value is assigned.
        /// </summary>
        public int Value
        {
            get { return (int) Model.ValueDivided; }
            set
            {
                // Only the last column header triggers recalculation of the headers, and only
                // outside a recalculation. The command gets the raw value before validation, so
                // values assigned while it runs do not trigger it again.
                if (Parent.ColumnHeaders.LastOrDefault() == this && Parent.IsRecalculating == false && Parent.RecalculateColumnHeadersCommand.CanExecute(value))
                {
                    Parent.RecalculateColumnHeadersCommand.Execute(value);
                }

                // Values assigned during a recalculation are taken as given, with no rounding,
                // spacing or range limits.
                if (Parent.IsRecalculating == false)
                {
                    value = ValidateValue(value);
                }

                if (value != Model.ValueDivided)
                {
                    IsDirty = true;
                    Tooltip = string.Format("{0}: {1}", Resources.Strings.OldValue, OldValue);
                }

                // This runs after the dirty check, so a value equal to OldValue always ends clean
                // with no tooltip.
                if (value == OldValue)
                {
                    IsDirty = false;
                    Tooltip = null;
                }

                
                // The parent is told the new and previous values before the model is overwritten,
                // so the previous value is still readable here.
                if (value != Model.ValueDivided)
                {
                    Parent.OnMapRowChanged(Model.Key, string.Format("{0}", value),
                                    string.Format("{0}", Model.ValueDivided), Model.Group);
                    Model.ValueDivided = value;
                    OnPropertyChanged(() => Value);
                    Parent.ResetTableValues();
                    // The driver profile is updated only when the ECU cannot be queried.
                    if (Parent.EcuControlService.CanQuery == false)
                    {
                        DriverProfileService.UpdateProfileParameters(new IEcuParameter[] { Model });
                    }
                    
                }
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
        /// Gets or sets the Angle between this <see cref="FuelMapColumnHeader"/> and the x-axis.
        /// </summary>
        /// <remarks>
        /// The value is {-90}.
        /// </remarks>
        public double ColumnAngle
        {
            get
            {
                return _columnAngle;
            }
            set
            {
                _columnAngle = value;
                OnPropertyChanged(() => ColumnAngle);
            }
        }

        /// <summary>
        /// Gets or sets the width of the column.
        /// </summary>
        public double ColumnWidth 
        {
            get
            {
                return _columnWidth;
            }
            set
            {
                _columnWidth = value;
                OnPropertyChanged(() => ColumnWidth);
            }
        }

        /// <summary>
        /// Gets or sets the height of the column.
        /// </summary>
        public double ColumnHeight
        {
            get
            {
                return _columnHeight;
            }
            set
            {
                _columnHeight = value;
                OnPropertyChanged(() => ColumnHeight);
            }
        }

        /// <summary>
        /// Gets or sets the old value.
        /// </summary>
        public int OldValue { get; set; }

        /// <summary>
        /// Gets or sets the tooltip to be show.
        /// </summary>
        public string Tooltip { get; set; }

        /// <summary>
        /// Indicate whether the value was recalculated.
        /// </summary>
        public bool IsDirty { get; set; }

        #endregion
        #region Private Methods

        /// <summary>
        /// Values up to 100 are read as hundreds and scaled up, then rounded to the nearest 100
        /// with midpoint-to-even. For example, 35 becomes 3500, 3450 becomes 3400 and 3550 becomes
        /// 3600. The result is kept 100 above the left neighbour and 100 below the right one; the
        /// right check runs last, so it wins when the gap is too narrow. The 600..9000 clamp runs
        /// after both checks and can override the spacing. For example, 100 becomes 10000 and is
        /// then clamped to 9000.
        /// </summary>
        private int ValidateValue(int value)
        {
            if (value <= 100)
            {
                value = value*100;
            }
            value = (int)(Math.Round((double)value / 100)*100);

            var index = Parent.ColumnHeaders.IndexOf(this);
            if (index > 0)
            {
                var left = Parent.ColumnHeaders[index - 1].Value;
                if (left >= value)
                {
                    value = left + 100;
                }
            }
            if (index + 1 < Parent.ColumnHeaders.Count)
            {
                var right = Parent.ColumnHeaders[index + 1].Value;
                if (value >= right)
                {
                    value = right - 100;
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

        public void Invalidate()
        {
            // An empty property name tells WPF bindings that every property changed.
            OnPropertyChanged(string.Empty);
        }

        #endregion
    }

}
