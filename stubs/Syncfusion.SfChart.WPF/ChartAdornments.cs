// Stand-in for Syncfusion's chart markers: the marker settings of a series (ChartAdornmentInfo), one
// marker per data point (ChartAdornment) and the element that carries a marker's index in its Tag
// (ChartAdornmentContainer). They draw nothing.
namespace Syncfusion.UI.Xaml.Charts
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public enum ChartSymbol
    {
        Ellipse
    }

    public class ChartAdornmentInfo : DependencyObject
    {
        public bool ShowMarker { get; set; }

        public ChartSymbol Symbol { get; set; }

        public Brush SymbolInterior { get; set; }
    }

    public class ChartAdornment : DependencyObject
    {
        public Brush Interior { get; set; }
    }

    public class ChartAdornmentContainer : Canvas
    {
    }
}
