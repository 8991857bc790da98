/*
 * Turns a signed correction value into a half-transparent tint. Positive values shift away from
 * grey 204 toward one colour and negative values toward another, scaled by |value| / 50. Zero
 * gives transparent, and input that is not an integer yields DependencyProperty.UnsetValue so the
 * binding uses its fallback.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Aura.Installation.Converters
{
    internal class CorrectionMapColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int digit;
            if ((value != null) && (int.TryParse(value.ToString(), out digit)))
            {
                if (digit > 0)
                {
                    // For 25, coef is 0.5, giving 227, 174.5 and 193.5, which the byte cast
                    // truncates to 227, 174 and 193.
                    var coef = Math.Abs(digit / 50m);
                    var red = 204m + 46m * coef;
                    var green = 204m + -59m * coef;
                    var blue = 204m + -21m * coef;
                    // Clamping is required because casting a decimal outside 0–255 to byte throws
                    // OverflowException; for 100, red is 296 and becomes 255.
                    ValidateColor(ref red);
                    ValidateColor(ref green);
                    ValidateColor(ref blue);
                    return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb((byte)red, (byte)green, (byte)blue)) { Opacity = 0.5 };
                }

                if (digit < 0)
                {
                    // For -50, coef is 1, giving 68, 176 and 218.
                    var coef = Math.Abs((decimal)digit/50);
                    var red = 204m + -136 * coef;
                    var green = 204m + -28 * coef;
                    var blue = 204m + 14 * coef;
                    ValidateColor(ref red);
                    ValidateColor(ref green);
                    ValidateColor(ref blue);
                    return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb((byte)red, (byte)green, (byte)blue)) { Opacity = 0.5 };
                }
                
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Transparent) { Opacity = 0.5 };
            }

            return DependencyProperty.UnsetValue;
        }

        private void ValidateColor(ref decimal color)
        {
            if (color > 255) color = 255m;
            if (color < 0) color = 0m;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
