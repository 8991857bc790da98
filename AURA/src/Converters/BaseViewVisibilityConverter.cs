/*
 * Turns a bound value into a WPF Visibility: Visible only for a BaseView whose CanClose is true,
 * and Collapsed for anything else, null included; converting back throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Aura.Core.Controls;

namespace AURA.Converters
{
    class BaseViewVisibilityConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value is BaseView && ((BaseView)value).CanClose)
                return Visibility.Visible;

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
