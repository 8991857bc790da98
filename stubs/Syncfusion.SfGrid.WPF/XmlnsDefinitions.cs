// Stand-in for the xaml namespace mapping of Syncfusion.SfGrid.WPF: the grid types are reached in
// xaml through the Syncfusion schema URI (which Syncfusion.SfChart.WPF maps to its chart types too).
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.UI.Xaml.Grid")]
