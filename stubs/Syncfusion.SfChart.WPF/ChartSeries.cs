// Stand-in for Syncfusion's chart series (FastLineSeries, FastScatterBitmapSeries): controls that hold their
// data source, binding paths, brush, Y axis and marker settings (AdornmentsInfo, Adornments);
// IsSeriesVisible shows or collapses them. They draw nothing.
namespace Syncfusion.UI.Xaml.Charts
{
    using System.Collections;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public interface ISupportAxes
    {
        ChartAxis ActualXAxis { get; }
    }

    public interface ISupportAxes2D : ISupportAxes
    {
    }

    public abstract class ChartSeries : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(ChartSeries), new PropertyMetadata(null));

        public static readonly DependencyProperty IsSeriesVisibleProperty =
            DependencyProperty.Register("IsSeriesVisible", typeof(bool), typeof(ChartSeries), new PropertyMetadata(true, OnIsSeriesVisibleChanged));

        public static readonly DependencyProperty InteriorProperty =
            DependencyProperty.Register("Interior", typeof(Brush), typeof(ChartSeries), new PropertyMetadata(null));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public bool IsSeriesVisible
        {
            get { return (bool)GetValue(IsSeriesVisibleProperty); }
            set { SetValue(IsSeriesVisibleProperty, value); }
        }

        public Brush Interior
        {
            get { return (Brush)GetValue(InteriorProperty); }
            set { SetValue(InteriorProperty, value); }
        }

        public string XBindingPath { get; set; }

        /// <summary>
        /// The number of items in ItemsSource.
        /// </summary>
        public int DataCount
        {
            get { return ItemsSource == null ? 0 : ItemsSource.Cast<object>().Count(); }
        }

        /// <summary>
        /// The chart the series was added to.
        /// </summary>
        public SfChart Area { get; internal set; }

        private static void OnIsSeriesVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ChartSeries)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
        }
    }

    public abstract class CartesianSeries : ChartSeries, ISupportAxes2D
    {
        public RangeAxisBase YAxis { get; set; }

        public ChartAxis ActualXAxis
        {
            // This stub always uses the chart's PrimaryAxis, or null before the series is added to
            // a chart, whereas Syncfusion uses the series' own XAxis when one is set.
            get { return Area == null ? null : Area.PrimaryAxis; }
        }
    }

    public abstract class XyDataSeries : CartesianSeries
    {
        public XyDataSeries()
        {
            // Nothing in this stub adds to Adornments, so it stays empty, whereas SfChart makes
            // one adornment for each data point when AdornmentsInfo shows markers.
            Adornments = new ObservableCollection<ChartAdornment>();
        }

        public string YBindingPath { get; set; }

        public ChartAdornmentInfo AdornmentsInfo { get; set; }

        /// <summary>
        /// The markers of the data points, in the order of the points.
        /// </summary>
        public ObservableCollection<ChartAdornment> Adornments { get; private set; }
    }

    public class FastLineSeries : XyDataSeries
    {
        public double StrokeThickness { get; set; }
    }

    public class FastScatterBitmapSeries : XyDataSeries
    {
        public double ScatterHeight { get; set; }

        public double ScatterWidth { get; set; }
    }
}
