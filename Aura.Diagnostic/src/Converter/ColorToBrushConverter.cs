using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Media;

namespace Aura.Diagnostic.Converter
{
    /// <summary>
    /// Конвертер цветов
    /// </summary>
    public class ColorToBrushConverter : IValueConverter
    {
        /// <summary>
        /// Конвертация цвета в кисть
        /// </summary>
        /// <param name="value">Входное значение</param>
        /// <param name="targetType">Тип целевого значения</param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that is not a Color, including null, gives a null brush.
            if (value is Color)
            {
                // A new brush is made on every conversion.
                return new SolidColorBrush((Color)value);
            }

            return null;
        }

        /// <summary>
        /// Оюратная конвертация кисти в цвет
        /// </summary>
        /// <param name="value">Входное значение</param>
        /// <param name="targetType">Тип целевого значения</param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way converter. A binding that writes back makes this throw.
            throw new NotSupportedException();
        }
    }
}
