// Stand-in for the xaml namespace mapping of Syncfusion.SfChart.WPF: the chart types are reached in xaml
// through the Syncfusion schema URI.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.UI.Xaml.Charts")]
