/*
 * A bindable view of one ECU parameter in the fast adaptation map, reading its key and raw value
 * straight from the parameter. ValueDivided scales the raw value by the parameter's Divider and
 * rounds down only for Deviation items. Counter and the two brushes return fixed values, with a
 * new brush per read.
 */
using System;
using System.Windows.Media;
using Aura.Core.Common.Interfaces;
using Aura.Core.MVVM;

namespace Aura.Installation.Models.Adaptation
{
    public class FastAdaptMapItem : BaseViewModel
    {
        public FastAdaptMapItem(IEcuParameter ecuParameter)
        {
            if (ecuParameter == null) throw new ArgumentNullException(nameof(ecuParameter));
            Parameter = ecuParameter;
        }

        public IEcuParameter Parameter { get; }
        public string Key => Parameter.Key;

        public long Value
        {
            get => Parameter.Value;
            // Stores nothing and only raises PropertyChanged for Value, so bindings re-read
            // Parameter.Value.
            set => OnPropertyChanged(()=> Value);
        }

        public double ValueDivided
        {
            // For example, Value 7 with Divider 2 gives 3 for Deviation and 3.5 otherwise. -7
            // gives -4 for Deviation, since Floor rounds toward negative infinity. A Divider of 0
            // returns the raw value.
            get {
                if (Parameter.Divider != 0)
                {
                    if (AdaptType == AdaptType.Deviation)
                        return Math.Floor(Value / (double)Parameter.Divider);
                    else
                        return Value / (double)Parameter.Divider;
                }
                else
                    return Value;
            }
            // Multiplies back by Divider and truncates to int, so 3.7 with Divider 2 becomes 7.
            set
            {
                if (Parameter.Divider != 0)
                    Value = (int)(value * (double)Parameter.Divider);
                else
                    Value = (int)value;
            }
        }

        public AdaptType AdaptType { get; set; }
        public string Counter => "null";
        public SolidColorBrush CellForeground => new SolidColorBrush(Colors.Red);
        public SolidColorBrush CellBackground => new SolidColorBrush(Colors.Green);
    }
}
