/*
 * Wraps one ECU parameter's raw value as an editable correction cell. The low seven bits hold the
 * correction offset by 51, and bit 7 (128) set means the cell is locked. Value and IsUnlocked each
 * rewrite only their own part, report new and old text to Row.Parent before storing, and raise
 * PropertyChanged. Reset records the current Value as OldValue, which later edits compare against
 * to set IsDirty and the tooltip.
 */
using System;
using System.Windows.Media;
using Aura.Comm;
using Aura.Core.Common.Interfaces;
using Aura.Core.MVVM;
using Aura.Installation.Resources;

namespace Aura.Installation.Models.Adaptation
{
    public class CorrectionMapRowCell : AuraViewModel
    {
        private string _tooltip;
        private bool _isDirty;
        private bool _isHighlited;
        private bool _isUnlocked = true;
        /// <summary>
        /// Leaves Model and Row null, so Value, IsUnlocked and IsEnabled throw
        /// NullReferenceException when read on such an instance.
        /// </summary>
        public CorrectionMapRowCell()
        {
        }

        public CorrectionMapRowCell(IEcuParameter ecuParameter, CorrectionMapRow parent)
        {
            if (ecuParameter == null) throw new ArgumentNullException(nameof(ecuParameter));
            if (parent == null) throw new ArgumentNullException(nameof(parent));
            Model = ecuParameter;
            Row = parent;
            // Uses "N0" (whole numbers with group separators) unless the parameter supplies a
            // non-empty format.
            StringFormat = "N0";
            if (!string.IsNullOrEmpty(ecuParameter.StringFormat)) StringFormat = ecuParameter.StringFormat;
        }

        /// <summary>
        /// Returns a new brush on each read: white for the "Dark" theme, black for "Light", and
        /// transparent for any other theme name.
        /// </summary>
        public SolidColorBrush CellForeground
        {
            get
            {
                if (CommunicationModule.ThemeName == "Dark") return new SolidColorBrush(Colors.White);
                if (CommunicationModule.ThemeName == "Light") return new SolidColorBrush(Colors.Black);
                return Brushes.Transparent;
            }
        }
        public bool IsUnlocked
        {
            get
            {
                // Re-derived from bit 7 on every read, so the field only mirrors the latest read
                // or write.
                _isUnlocked = (Model.Value & 128) == 0;
                return _isUnlocked;
            }
            set
            {
                long val;
                if (value)
                {
                    // Unlocking keeps only the low seven bits, and locking sets bit 7. A raw value
                    // that already matches causes no report or notification.
                    val = Model.Value & 127;
                }
                else
                {
                    val = Model.Value | 128;
                }

                if (val != Model.Value) IsDirty = true;
                if (val != Model.Value)
                {
                    // The parent is told before Model.Value is overwritten, so the old raw value
                    // can still be passed.
                    Row.Parent.OnAdaptMapRowChanged(Model.Key, $"{val}", $"{Model.Value}", Model.Group);
                    Model.Value = val;
                    _isUnlocked = value;
                    OnPropertyChanged(() => IsUnlocked);
                }
            }
        }
        public bool IsEnabled => Row.IsEnabled;
        public long Value
        {
            // A stored low part of 51 reads as 0. With the setter's clamp to 1–101, Value ranges
            // from -50 to 50. For example, raw 179 (128 + 51) reads as 0 and is locked.
            get => (Model.Value & 127) - 51;
            set
            {
                // Converts back to stored form and clamps it. For example, setting 70 gives 121,
                // which is clamped to 101, so Value then reads 50.
                var val = (value) + 51;
                val = ValidateValue(val);
                if (val != (Model.Value & 127))
                {
                    IsDirty = true;
                    Tooltip = $"{Strings.OldValue}: {OldValue}";
                }
                // Tested after the dirty check so an edit back to the baseline clears the mark.
                // Before the first Reset, OldValue is null and this never matches.
                if (val - 51 == OldValue)
                {
                    IsDirty = false;
                    Tooltip = null;
                }

                if (val != (Model.Value & 127))
                {
                    Row.Parent.OnAdaptMapRowChanged(Model.Key, $"{val}", $"{(Model.Value & 127)}", Model.Group);
                    // Adds back the existing bit 7 so an edit keeps the lock state. For example,
                    // setting 10 on raw 179 stores 61 + 128 = 189.
                    Model.Value = val + (Model.Value & 128);
                    OnPropertyChanged(() => Value);
                }
            }
        }
        public string Tooltip
        {
            get => _tooltip;
            set
            {
                _tooltip = value;
                OnPropertyChanged(() => Tooltip);
            }
        }

        public bool IsDirty
        {
            get => _isDirty;
            set
            {
                _isDirty = value;
                OnPropertyChanged(() => IsDirty);
            }
        }

        public bool IsHighlited
        {
            get => _isHighlited;
            set
            {
                _isHighlited = value;
                OnPropertyChanged(() => IsHighlited);
            }
        }

        public string StringFormat { get; private set; }
        public CorrectionMapRow Row { get; private set; }
        private long? OldValue { get; set; }
        public IEcuParameter Model { get; }

        public override string ToString()
        {
            return Value.ToString();
        }

        private long ValidateValue(long value)
        {
            if (value > 101)
                return 101;
            if (value < 1)
                return 1;
            return value;
        }

        public void Reset()
        {
            OldValue = Value;
            IsDirty = false;
            Tooltip = null;
            OnPropertyChanged(string.Empty);
        }

        public void Invalidate()
        {
            OnPropertyChanged(string.Empty);
        }
    }
}
