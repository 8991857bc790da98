/*
 * Supplies a context menu with the line graphs that belong with the graph it was opened on. For
 * the "gasavg" graph this is every line graph of the owning oscillograph whose parameter is a gas
 * injector, plus gasavg itself, and "fuelavg" gets the fuel-injector counterpart. Any other graph
 * or input yields null.
 */
using System;
using System.Linq;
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
    public class OscMenuItemsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            if (value is ContextMenu)
            {
                // The view model comes from the DataContext of the menu's templated parent. This
                // cast sits outside the try, so a parent that is not a ContentPresenter throws
                // from Convert.
                var viewModel = ((ContentPresenter)((ContextMenu)value).TemplatedParent).DataContext as LineGraphViewModel;
                if (viewModel != null)
                {
                    try
                    {
                        if (viewModel.Parameter.Key == "gasavg")
                        {
                            // Where is deferred, so the filter runs when the menu enumerates the
                            // result, outside the catch below.
                            var menuItems = ((viewModel.FastLineSeries.DataContext as OscillographViewModel).LineGraphs.Where(x => x.Parameter is GasInjectorViewModel || x.Parameter.Key == "gasavg"));
                            return menuItems;
                        }

                        if (viewModel.Parameter.Key == "fuelavg")
                        {
                            var menuItems = ((viewModel.FastLineSeries.DataContext as OscillographViewModel).LineGraphs.Where(x => x.Parameter is FuelInjectorViewModel || x.Parameter.Key == "fuelavg"));
                            return menuItems;
                        }
                    }
                    catch
                    {
                        return null;
                    }
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
