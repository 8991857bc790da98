/*
 * Represents one editable cell of a fuel correction row, reading and writing an integer Value
 * directly on a single ECU parameter. Reset records the current value as the baseline. Each later
 * write is clamped to -50..50 and compared with both the stored value and the baseline, which sets
 * IsDirty and the old-value tooltip. A write that changes the stored value is reported to the
 * owning row's Parent before it is stored.
 */
namespace Aura.Installation.Models.Correction
{
    using System;

    using Aura.Installation.Resources;

    using Core.Common.Interfaces;
    using Core.MVVM;

    public class FuelMapRowCell : AuraViewModel
    {
        #region Fields

        private string _tooltip;

        private bool _isDirty;
        private bool _isHighlited;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Leaves Model and Row unset, and both have private setters, so reading Value or IsEnabled
        /// on an instance made this way throws.
        /// </summary>
        public FuelMapRowCell()
        {
        }

        public FuelMapRowCell(IEcuParameter ecuParameter, FuelMapRow parent)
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

        /// <summary>
        /// Example after Reset with 10 stored: writing 70 is clamped to 50, marked dirty with a
        /// tooltip showing 10, reported as new "50" and previous "10", then stored. Writing 10 next
        /// is reported and stored, and because it equals the baseline, the dirty flag and tooltip
        /// are cleared.
        /// </summary>
        public long Value
        {
            get
            {
                return this.Model.Value;
            }

            set
            {
                value = this.ValidateValue(value);
                if (value != this.Model.Value)
                {
                    this.IsDirty = true;
                    this.Tooltip = string.Format("{0}: {1}", Strings.OldValue, this.OldValue);
                }

                // Runs after the change check, so a write back to the baseline clears the dirty
                // state even though it changes the stored value. Before the first Reset, OldValue
                // is null and this never matches.
                if (value == this.OldValue)
                {
                    this.IsDirty = false;
                    this.Tooltip = null;
                }

                if (value != this.Model.Value)
                {
                    // The previous value is formatted before Model.Value is overwritten below, so
                    // Parent receives the value still stored. Row.Parent must be set, or this call
                    // throws.
                    this.Row.Parent.OnMapRowChanged(
                        this.Model.Key, 
                        string.Format("{0}", value), 
                        string.Format("{0}", this.Model.Value), 
                        this.Model.Group);
                    this.Model.Value = value;
                    this.OnPropertyChanged(() => this.Value);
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

        public FuelMapRow Row { get; private set; }

        #endregion

        #region Properties

        public IEcuParameter Model { get; private set; }

        private long? OldValue { get; set; }
        #endregion

        public override string ToString()
        {
            return Value.ToString();
        }

        /// <summary>
        /// Clamps to the inclusive range -50 to 50: 51 becomes 50 and -80 becomes -50.
        /// </summary>
        private long ValidateValue(long value)
        {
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

        public void Reset()
        {
            this.OldValue = this.Value;
            this.IsDirty = false;
            this.Tooltip = null;
            OnPropertyChanged(string.Empty);
        }

        public void Invalidate()
        {
            OnPropertyChanged(string.Empty);
        }
    }
}
