using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Aura.Comm.Resources.Converters
{
    /// <summary>
    ///     Converts an integer value to OnBrush when it is at least the integer parameter, otherwise to OffBrush.
    ///     Values that are not integers give a transparent brush.
    /// </summary>
    public class RatingConverter : IValueConverter
    {
        public Brush OnBrush { get; set; }

        public Brush OffBrush { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int val = 0;
            int param = 0;
            // Both must parse as Int32. If either fails, the result is transparent instead of
            // OffBrush.
            if (Int32.TryParse(value.ToString(), out val) && Int32.TryParse(parameter.ToString(), out param)) {
                return val >= param ? OnBrush : OffBrush;
            } 
            return Brushes.Transparent;
        }

        /// <summary>
        /// The binding is one-way only.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
