/*
 * Shows whole numbers with an explicit sign, such as +5 or -5, and converts text back to int;
 * zero, empty and non-integer values pass through unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Aura.Installation.Converters
{
    internal class FuelMapSignConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int digit;
            if ((!string.IsNullOrEmpty(value != null ? value.ToString() : null)) && int.TryParse(value.ToString(), out digit))
            {
                if (digit < 0) return string.Format("{0}", digit);
                if (digit > 0) return string.Format("+{0}", digit);
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int digit;
            // int.TryParse uses the current culture rather than the culture argument, and accepts
            // a leading plus sign, so "+5" returns 5.
            if ((!string.IsNullOrEmpty(value != null ? value.ToString() : null)) && int.TryParse(value.ToString(), out digit))
            {
                return digit;
            }

            return value;
        }
    }
}
