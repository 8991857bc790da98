/*
 * Turns a signed integer bound value into a brush shaded away from a grey base of 204,204,204.
 * Positive numbers shift toward a warm tone and negative numbers toward a cool one, with strength
 * equal to the magnitude over 50. Zero gives a transparent brush. Null or text that int.TryParse
 * rejects, such as "12.5", leaves the target unset.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Aura.Installation.Converters
{
    internal class FuelMapColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && int.TryParse(value.ToString(), out var number))
            {
                if (number > 0)
                {
                    // For 25 the rate is 0.5, giving R 227, G 174.5 and B 193.5, which the byte
                    // casts truncate to 227, 174, 193. From 56 upward R passes 255 and is clamped.
                    var rate = Math.Abs(number / 50M);
                    var newR = 204 + 46 * rate;
                    var newG = 204 + -59 * rate;
                    var newB = 204 + -21 * rate;
                    ValidateColor(ref newR);
                    ValidateColor(ref newG);
                    ValidateColor(ref newB);
                    return new SolidColorBrush(Color.FromRgb((byte)newR, (byte)newG, (byte)newB));
                }

                if (number < 0)
                {
                    var rate = Math.Abs(number / 50M);
                    var newR = 204 + -136 * rate;
                    var newG = 204 + -28 * rate;
                    var newB = 204 + 14 * rate;
                    ValidateColor(ref newR);
                    ValidateColor(ref newG);
                    ValidateColor(ref newB);
                    return new SolidColorBrush(Color.FromRgb((byte)newR, (byte)newG, (byte)newB));
                }

                return new SolidColorBrush(Colors.Transparent);
            }

            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Clamps a channel in place to 0–255, because an explicit decimal-to-byte cast throws
        /// OverflowException outside that range.
        /// </summary>
        private void ValidateColor(ref decimal color)
        {
            if (color > 255) color = 255;
            if (color < 0) color = 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
