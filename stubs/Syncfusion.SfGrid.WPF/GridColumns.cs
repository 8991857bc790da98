// Stand-in for Syncfusion's grid columns: the column's mapping, header text and width (0: nothing lays
// the grid out here).
namespace Syncfusion.UI.Xaml.Grid
{
    using System.Windows;

    public abstract class GridColumn : DependencyObject
    {
        public string MappingName { get; set; }

        public string HeaderText { get; set; }

        public double ActualWidth { get; }
    }

    public class GridTextColumn : GridColumn
    {
    }
}
