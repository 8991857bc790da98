/*
 * Chooses a half-opaque background for an adaptation map cell. Only AdaptMapRowCell values whose
 * row has AdaptType Deviation are tinted, and everything else, null included, is white. Deviation
 * values are sorted into bands. Between -1000 and 1000 is white, and beyond ±3000 is a fixed red
 * or blue. Between 1000 and 3000 in either direction the colour is shaded from ValueDivided. A
 * value exactly on a band edge (0, ±1000, ±3000) matches no condition and falls through to white.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Aura.Installation.Models.Adaptation;

namespace Aura.Installation.Converters
{
    internal class SfDataCellBackground : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                var parameterCell = value as AdaptMapRowCell;
                if (parameterCell != null)
                {
                    if (parameterCell.Row.AdaptType == AdaptType.Deviation)
                    {
                        if (parameterCell.Value > -1000 && parameterCell.Value < 0)
                            return new SolidColorBrush(Colors.White) {Opacity = .5};
                        else if (parameterCell.Value < 1000 && parameterCell.Value > 0)
                            return new SolidColorBrush(Colors.White) {Opacity = .5};
                        else if (parameterCell.Value > 3000)
                            return new SolidColorBrush(Color.FromArgb(255, 255, 153, 153)) {Opacity = .5};
                        else if (parameterCell.Value < -3000)
                            return new SolidColorBrush(Color.FromArgb(255, 68, 179, 216)) {Opacity = .5};
                        else if (parameterCell.Value > 1000 && parameterCell.Value < 3000)
                        {
                            // The positive band keeps red at 255 and lowers green and blue by 100
                            // × (ValueDivided / 3 − 0.5). For example, ValueDivided 2 gives a rate
                            // of 0.1667, so green and blue are 183.33, cast to 183.
                            var rate = Math.Abs((decimal) parameterCell.ValueDivided / 3);
                            rate += -.5M;
                            decimal newR = 255;
                            decimal newG = 200 + -100 * rate;
                            decimal newB = 200 + -100 * rate;
                            // Only green and blue can leave 0–255 here, since red is fixed.
                            ValidateColor(ref newG);
                            ValidateColor(ref newB);
                            return new SolidColorBrush(Color.FromArgb(255, (byte) newR, (byte) newG, (byte) newB))
                                {Opacity = .5};
                        }
                        else if (parameterCell.Value < -1000 && parameterCell.Value > -3000)
                        {
                            // The negative band takes the absolute ValueDivided over 3, minus 0.1,
                            // and moves red down and blue up from 186,204,204. For example,
                            // ValueDivided -2 gives a rate of 0.5667, so R 108.93, G 188.13, B
                            // 211.93, cast to 108, 188, 211.
                            var rate = Math.Abs((decimal) parameterCell.ValueDivided / 3);
                            rate += -.1M;
                            var newR = 186 + -136 * rate;
                            var newG = 204 + -28 * rate;
                            var newB = 204 + 14 * rate;
                            return new SolidColorBrush(Color.FromArgb(255, (byte) newR, (byte) newG, (byte) newB))
                                {Opacity = .5};
                        }
                        else
                            return new SolidColorBrush(Colors.White) {Opacity = .5};
                    }
                }
            }

            return new SolidColorBrush(Colors.White) {Opacity = .5};
        }

        /// <summary>
        /// Clamps a channel in place to 0–255 so the decimal-to-byte cast does not throw
        /// OverflowException.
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
