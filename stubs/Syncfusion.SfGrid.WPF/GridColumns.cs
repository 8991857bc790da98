// Stand-in for Syncfusion's grid columns: the column's mapping, header text and width.
namespace Syncfusion.UI.Xaml.Grid
{
    using System.Windows;

    public abstract class GridColumn : DependencyObject
    {
        public string MappingName { get; set; }

        public string HeaderText { get; set; }

        public double ActualWidth { get; set; }
    }

    public class GridTextColumn : GridColumn
    {
    }
}
