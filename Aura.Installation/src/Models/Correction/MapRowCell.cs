/*
 * Edits one correction map cell through an ECU parameter's ValueDivided as a decimal. Each write
 * is rounded, clamped to -50..50, and checked against the stored value and the baseline captured
 * by Refresh to set IsDirty and the tooltip. A write that changes the stored value is reported to
 * the row's Host, with labels built from the matching column of Parent.XRow, before it is stored.
 * After that, the parameter may be passed to the driver profile, and the Host is asked to redraw
 * its plot.
 */
namespace Aura.Installation.Models.Correction
{
    using System;

    using Aura.Installation.Resources;

    using Core.Common.Interfaces;
    using Core.MVVM;

    public class MapRowCell : AuraViewModel
    {
        #region Fields

        private string _tooltip;

        private bool _isDirty;

        private bool _isHighlited;
        private decimal _valueBeforeValidation;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Leaves Model and Row unset with no way to set them later, so reading Value or IsEnabled
        /// on such an instance throws.
        /// </summary>
        public MapRowCell()
        {
        }

        public MapRowCell(IEcuParameter ecuParameter, MapRow parent)
        {
            if (ecuParameter == null)
            {
                throw new ArgumentNullException("ecuParameter");
            }

            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            this.Model = ecuParameter;
            this.Row = parent;

            this.StringFormat = "N0";
            if (!string.IsNullOrEmpty(ecuParameter.StringFormat))
            {
                this.StringFormat = ecuParameter.StringFormat;
            }
        }

        #endregion

        #region Public Properties

        public bool IsEnabled
        {
            get { return this.Row.IsEnabled; }
        }

        public decimal Value
        {
            get
            {
                return this.Model.ValueDivided;
            }

            set
            {
                // The dirty check and the change check compare the value as it is stored, rounded
                // and clamped. So typing 70 over a stored 50 is no change.
                _valueBeforeValidation = value;
                value = this.ValidateValue(value);

                // Example after Refresh with 12 stored: 12.6 rounds to 13, differs from 12, and
                // marks the cell dirty with a tooltip showing 12. Writing 12.4 instead rounds to
                // 12, which matches both the stored value and the baseline, so nothing is
                // reported.
                if (value != this.Model.ValueDivided)
                {
                    this.IsDirty = true;
                    this.Tooltip = string.Format("{0}: {1}", Strings.OldValue, this.OldValue);
                }

                // Checked after the change test, so a write back to the baseline clears the dirty
                // state. Before the first Refresh, OldValue is null and this never matches.
                if (value == this.OldValue)
                {
                    this.IsDirty = false;
                    this.Tooltip = null;
                }

                if (value != this.Model.ValueDivided)
                {
                    // The cell's index in its row selects the label at the same position in
                    // Parent.XRow, so XRow needs at least as many cells as this row. The label is
                    // that XRow cell's value followed by XRow's RowHeader. The same text becomes
                    // both the parameter's Title and the first argument to OnMapRowChanged.
                    var column = Row.Cells.IndexOf(this);
                    this.Model.Title = string.Format(
                                            "{0} {1}",
                                            this.Row.Parent.XRow.Cells[column].Value,
                                            this.Row.Parent.XRow.RowHeader);

                    // The new and previous values are each followed by this row's RowHeader. The
                    // previous value is read before ValueDivided is overwritten below.
                    this.Row.Host.OnMapRowChanged(
                        string.Format(
                            "{0} {1}",
                            this.Row.Parent.XRow.Cells[column].Value,
                            this.Row.Parent.XRow.RowHeader),
                        string.Format("{0} {1}", value, this.Row.RowHeader),
                        string.Format("{0} {1}", this.Model.ValueDivided, this.Row.RowHeader),
                        this.Model.Group);

                    this.Model.ValueDivided = value;

                    // Only when the Host's ECU control service reports that it cannot query is the
                    // changed parameter handed to DriverProfileService.UpdateProfileParameters.
                    if (!this.Row.Host.EcuControlService.CanQuery)
                    {
                        DriverProfileService.UpdateProfileParameters(new IEcuParameter[] { this.Model });
                    }

                    this.OnPropertyChanged(() => this.Value);
                    this.Row.Host.OnInvalidatePlot();
                }
            }
        }

        public string Tooltip
        {
            get
            {
                return this._tooltip;
            }

            set
            {
                this._tooltip = value;
                this.OnPropertyChanged(() => this.Tooltip);
            }
        }

        public bool IsDirty
        {
            get
            {
                return this._isDirty;
            }

            set
            {
                this._isDirty = value;
                this.OnPropertyChanged(() => this.IsDirty);
            }
        }

        public bool IsHighlited
        {
            get
            {
                return this._isHighlited;
            }

            set
            {
                this._isHighlited = value;
                this.OnPropertyChanged(() => this.IsHighlited);
            }
        }

        public string StringFormat { get; private set; }

        public MapRow Row { get; private set; }

        #endregion

        #region Properties

        public IEcuParameter Model { get; private set; }

        private decimal? OldValue { get; set; }
        #endregion

        private decimal ValidateValue(decimal value)
        {
            // Math.Round on a decimal with no mode given uses banker's rounding, so 2.5 becomes 2
            // and 3.5 becomes 4 before the clamp.
            value = Math.Round(value, 0);

            if (value > 50)
            {
                return 50;
            }

            if (value < -50)
            {
                return -50;
            }

            return value;
        }

        #region Public Methods and Operators

        public override string ToString()
        {
            return Value.ToString();
        }

        public void Refresh()
        {
            this.OldValue = this.Value;
            this.IsDirty = false;
            this.Tooltip = null;
            this.OnPropertyChanged(string.Empty);
        }
        #endregion
    }
}
