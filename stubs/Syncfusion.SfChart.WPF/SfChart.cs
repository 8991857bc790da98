// Stand-in for Syncfusion's SfChart: a plain control that holds its axes, series and annotations, keeps
// the axes list in step with them (the series as its logical children, so they share its DataContext)
// and converts a pixel position to an axis value. It draws nothing.
namespace Syncfusion.UI.Xaml.Charts
{
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Windows;
    using System.Windows.Controls;

    public class ChartSeriesCollection : ObservableCollection<ChartSeries>
    {
    }

    public class ChartAxisCollection : ObservableCollection<ChartAxis>
    {
    }

    public class AnnotationCollection : ObservableCollection<Annotation>
    {
    }

    public class SfChart : Control
    {
        public static readonly DependencyProperty PrimaryAxisProperty =
            DependencyProperty.Register("PrimaryAxis", typeof(ChartAxisBase2D), typeof(SfChart), new PropertyMetadata(null, OnAxisChanged));

        public static readonly DependencyProperty SecondaryAxisProperty =
            DependencyProperty.Register("SecondaryAxis", typeof(RangeAxisBase), typeof(SfChart), new PropertyMetadata(null, OnAxisChanged));

        public SfChart()
        {
            Series = new ChartSeriesCollection();
            Series.CollectionChanged += Series_CollectionChanged;
            Axes = new ChartAxisCollection();
            Annotations = new AnnotationCollection();
        }

        public ChartAxisBase2D PrimaryAxis
        {
            get { return (ChartAxisBase2D)GetValue(PrimaryAxisProperty); }
            set { SetValue(PrimaryAxisProperty, value); }
        }

        public RangeAxisBase SecondaryAxis
        {
            get { return (RangeAxisBase)GetValue(SecondaryAxisProperty); }
            set { SetValue(SecondaryAxisProperty, value); }
        }

        public ChartSeriesCollection Series { get; }

        /// <summary>
        /// Lines and other shapes drawn over the series.
        /// </summary>
        public AnnotationCollection Annotations { get; }

        /// <summary>
        /// The primary and secondary axes and every Y axis the series bring along.
        /// </summary>
        public ChartAxisCollection Axes { get; private set; }

        /// <summary>
        /// The area the series are drawn in: the whole control here.
        /// </summary>
        public Rect SeriesClipRect
        {
            get { return new Rect(0, 0, ActualWidth, ActualHeight); }
        }

        /// <summary>
        /// Converts a position in the series area to a value of the axis: X for the primary axis, Y for the others.
        /// </summary>
        public double PointToValue(ChartAxis axis, Point point)
        {
            var rect = SeriesClipRect;
            var range = axis.VisibleRange;
            if (axis == PrimaryAxis)
            {
                return rect.Width > 0 ? range.Start + (point.X - rect.Left) / rect.Width * range.Delta : range.Start;
            }

            return rect.Height > 0 ? range.End - (point.Y - rect.Top) / rect.Height * range.Delta : range.Start;
        }

        internal void AddAxis(ChartAxis axis)
        {
            if (axis != null && !Axes.Contains(axis))
            {
                Axes.Add(axis);
            }
        }

        private static void OnAxisChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (SfChart)d;
            chart.Axes.Remove(e.OldValue as ChartAxis);
            chart.AddAxis(e.NewValue as ChartAxis);
        }

        private void Series_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (ChartSeries series in e.OldItems)
                {
                    RemoveLogicalChild(series);
                }
            }

            if (e.NewItems == null)
            {
                return;
            }

            foreach (ChartSeries series in e.NewItems)
            {
                // A logical child, so the series takes the chart's DataContext as in Syncfusion.
                AddLogicalChild(series);
                series.Area = this;
                var cartesian = series as CartesianSeries;
                if (cartesian != null)
                {
                    AddAxis(cartesian.YAxis);
                }
            }
        }
    }
}
