/*
 * Returns Visible for a context menu opened on the "gasavg" or "fuelavg" line graph. Any other
 * graph, non-menu input or missing view model gives Collapsed, and converting back is not
 * supported.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Windows.Controls;
using Aura.Comm.ViewModels;
using Aura.Comm.Parameters;
using Syncfusion.UI.Xaml.Charts;
using Aura.Diagnostic.ViewModels;
using System.Globalization;

namespace Aura.Diagnostic.Converter
{
    public class OscWidgetMenuItemsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            if (value is ContextMenu)
            {
                // A templated parent that is not a ContentPresenter throws here instead of
                // yielding Collapsed.
                var viewModel = ((ContentPresenter)((ContextMenu)value).TemplatedParent).DataContext as LineGraphViewModel;
                if (viewModel != null)
                {

                    if (viewModel.Parameter.Key == "gasavg" || viewModel.Parameter.Key == "fuelavg")
                    {
                        return Visibility.Visible;
                    }
                }
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
