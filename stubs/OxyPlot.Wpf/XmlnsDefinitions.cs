// Stand-in for the xaml namespace mapping of OxyPlot.Wpf: its controls are reached in xaml through
// the OxyPlot schema URI.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://oxyplot.org/wpf", "OxyPlot.Wpf")]
