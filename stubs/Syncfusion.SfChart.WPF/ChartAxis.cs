// Stand-in for Syncfusion's chart axes: NumericalAxis with its range (Minimum, Maximum, Interval), the
// visible range and labels, and the ActualRangeChanged event raised when the range changes. It draws nothing.
namespace Syncfusion.UI.Xaml.Charts
{
    using System;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;

    public struct DoubleRange
    {
        public DoubleRange(double start, double end)
        {
            Start = start;
            End = end;
        }

        public double Start { get; private set; }

        public double End { get; private set; }

        public double Delta
        {
            get { return End - Start; }
        }
    }

    public class ChartAxisLabel
    {
        public ChartAxisLabel(double position, object labelContent, double actualValue)
        {
            Position = position;
            LabelContent = labelContent;
            ActualValue = actualValue;
        }

        public double Position, ActualValue;

        public object LabelContent;
    }

    public class ActualRangeChangedEventArgs : EventArgs
    {
        public ActualRangeChangedEventArgs(object actualMinimum, object actualMaximum)
        {
            ActualMinimum = actualMinimum;
            ActualMaximum = actualMaximum;
        }

        public bool IsScrolling { get; set; }

        public object ActualMinimum { get; set; }

        public object ActualMaximum { get; set; }

        public object VisibleMinimum { get; set; }

        public object VisibleMaximum { get; set; }
    }

    public abstract class ChartAxis : Control
    {
        public ChartAxis()
        {
            VisibleLabels = new ObservableCollection<ChartAxisLabel>();
        }

        public event EventHandler<ActualRangeChangedEventArgs> ActualRangeChanged;

        public DoubleRange VisibleRange { get; private set; }

        public ObservableCollection<ChartAxisLabel> VisibleLabels { get; private set; }

        public string LabelFormat { get; set; }

        public bool OpposedPosition { get; set; }

        public Style MajorGridLineStyle { get; set; }

        /// <summary>
        /// Fills VisibleLabels for the visible range.
        /// </summary>
        protected virtual void GenerateVisibleLabels()
        {
        }

        /// <summary>
        /// Takes a new actual range: lets the ActualRangeChanged handlers adjust it, then sets the visible
        /// range from it and regenerates the labels.
        /// </summary>
        internal void OnActualRangeChanged(double minimum, double maximum)
        {
            var args = new ActualRangeChangedEventArgs(minimum, maximum);
            ActualRangeChanged?.Invoke(this, args);
            var start = Convert.ToDouble(args.VisibleMinimum ?? args.ActualMinimum);
            var end = Convert.ToDouble(args.VisibleMaximum ?? args.ActualMaximum);
            VisibleRange = new DoubleRange(start, end);
            VisibleLabels.Clear();
            // Neither the base class nor NumericalAxis adds labels in this stub, so VisibleLabels
            // stays empty, whereas SfChart places numeric labels at each interval.
            GenerateVisibleLabels();
        }
    }

    public abstract class ChartAxisBase2D : ChartAxis
    {
    }

    public abstract class RangeAxisBase : ChartAxisBase2D
    {
    }

    public class NumericalAxis : RangeAxisBase
    {
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(double?), typeof(NumericalAxis), new PropertyMetadata(null, OnRangeChanged));

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(double?), typeof(NumericalAxis), new PropertyMetadata(null, OnRangeChanged));

        /// <summary>
        /// Changing Interval here raises no range change and makes no new labels, unlike SfChart,
        /// which relays the axis.
        /// </summary>
        public static readonly DependencyProperty IntervalProperty =
            DependencyProperty.Register("Interval", typeof(double?), typeof(NumericalAxis), new PropertyMetadata(null));

        public double? Minimum
        {
            get { return (double?)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double? Maximum
        {
            get { return (double?)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public double? Interval
        {
            get { return (double?)GetValue(IntervalProperty); }
            set { SetValue(IntervalProperty, value); }
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var axis = (NumericalAxis)d;
            // This stub uses 0 or 1 for an unset end; for example, Minimum 5 alone gives the range
            // 5 to 1 with a Delta of -4. SfChart works out unset ends from the series data.
            axis.OnActualRangeChanged(axis.Minimum ?? 0, axis.Maximum ?? 1);
        }
    }
}
