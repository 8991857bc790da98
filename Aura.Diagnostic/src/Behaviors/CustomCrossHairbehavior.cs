using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using OxyPlot;
using Syncfusion.UI.Xaml.Charts;
using Aura.Diagnostic.ViewModels;
using Aura.Comm.Parameters;
using System.Windows.Shapes;
using System.Collections.ObjectModel;
using System.Windows.Data;

namespace Aura.Diagnostic.Behaviors
{
    /// <summary>
    /// Кастомное поведение CrossHair для графика Syncfusion чарта
    /// </summary>
    public class CustomCrossHairbehavior : ChartCrossHairBehavior
    {
        /// <summary>
        /// Элемент отображения списка 
        /// </summary>
        public ItemsControl SummaryControl;

        /// <summary>
        /// Стиль отображения элемента
        /// </summary>
        public Style SummaryItemsStyle
        {
            get { return (Style)GetValue(SummaryItemsStyleProperty); }
            set { SetValue(SummaryItemsStyleProperty, value); }
        }

        /// <summary>
        /// Event Handler для события MouseMove
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Clears the last move's point infos, then runs the base crosshair, so its point infos
            // exist before they are read back.
            PointInfos?.Clear();
            base.OnMouseMove(e);
            try
            {
                // The summary is made visible before the activation check, so it also shows while
                // the behavior is inactive.
                SummaryControl.Visibility = Visibility.Visible;
                if (ChartArea == null || !IsActivated)
                {
                    return;
                }
                // The first series fixes the X axis for the whole lookup.
                SetItemsSource(CurrentPoint, ChartArea.Series[0] as ISupportAxes2D);
                if (PointInfos != null)
                {
                    // Reversed so the list shows in the opposite order to the point infos.
                    SummaryControl.ItemsSource = PointInfos.Reverse().ToList(); ;
                }
            }
            catch
            {
                // Silence please
            }
        }

        /// <summary>
        /// Event Handler для события MouseLeave
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Задается список с информацией о точке
        /// </summary>
        /// <param name="point"></param>
        /// <param name="series"></param>
        private void SetItemsSource(Point point, ISupportAxes2D series)
        {
            try
            {
                // Moves the point 70 pixels left before turning it into an axis value.
                var chartSeriesPoint = new Point(point.X - 70, point.Y);
                var baseSeries = series as FastLineSeries;
                // Rounded to two decimals. It is compared against DataCount as an index-like
                // position.
                var crosshairpoint = Math.Round(ChartArea.PointToValue(series.ActualXAxis, chartSeriesPoint), 2);

                if (baseSeries == null)
                {
                    return;
                }

                // Outside 0 up to DataCount, no graph value changes and the old values stay.
                if (crosshairpoint >= 0 && crosshairpoint < baseSeries.DataCount)
                {
                    // Relies on the series sitting in a Grid templated by an SfChart. Any other
                    // layout throws and is caught below.
                    var chart = ((((FastLineSeries)baseSeries).Parent as Grid).TemplatedParent as SfChart);
                    OscillographViewModel chartViewModel = (chart.DataContext as ViewModels.OscillographViewModel);

                    foreach (var series_ in chart.Series)
                    {
                        if (series_ is FastLineSeries)
                        {
                            var seriesItem = ((FastLineSeries)series_);

                            //Собираем только уникальные значения
                            var newlist = ((seriesItem.ItemsSource as Collection<DataPoint>).DistinctBy(x => x.X)).ToList();
                            if (newlist.Count > 1)
                            {
                                // Nearest sample to the crosshair. Ties keep list order because
                                // OrderBy is stable.
                                var closestPoint = newlist.Select(n => new { n, distance = Math.Abs(n.X - crosshairpoint) }).OrderBy(p => p.distance).FirstOrDefault();

                                var pt1 = newlist.FirstOrDefault(x => x.X == closestPoint.n.X);
                                var index = newlist.IndexOf(pt1);

                                // At the first or last sample there is no neighbour on both sides,
                                // so enabled graphs are set to 0.
                                if (index >= newlist.Count - 1 || index < 1)
                                {
                                    var lgViewModelItem = chartViewModel.LineGraphs.FirstOrDefault(x => x.Parameter.Key == seriesItem.Name);
                                    if (lgViewModelItem != null && lgViewModelItem.IsEnabled)
                                    {
                                        lgViewModelItem.Value = 0;
                                    }
                                    continue;
                                }

                                var pt2 = new DataPoint(0, 0);

                                // Takes the neighbour on the crosshair's side, giving a segment
                                // around the crosshair.
                                pt2 = (crosshairpoint >= pt1.X) ? (newlist.ElementAt(index + 1)) : (newlist.ElementAt(index - 1));

                                // Straight line between the two samples. For example, (2,10) and
                                // (4,20) give m = 5 and b = 0, so a crosshair at 3 gives 15.
                                var m = (pt2.Y - pt1.Y) / (pt2.X - pt1.X);
                                var b = pt1.Y - m * (pt1.X);

                                var y = m * crosshairpoint + b;

                                var lgViewModel = chartViewModel.LineGraphs.FirstOrDefault(x => x.Parameter.Key == seriesItem.Name);
                                if (lgViewModel != null &&lgViewModel.IsEnabled)
                                {
                                    // When the crosshair is past both samples, the value is 0
                                    // instead of an extrapolation.
                                    if (crosshairpoint > pt1.X && crosshairpoint > pt2.X)
                                    {
                                        lgViewModel.Value = 0;
                                    }
                                    else
                                    {
                                        lgViewModel.Value = y;
                                    }
                                } 
                            }
                        }
                    }
                }
            }
            catch
            {
                // Silence please
            }
        }

        /// <summary>
        /// Поиск точки пересечения
        /// </summary>
        /// <param name="A"></param>
        /// <param name="B"></param>
        /// <param name="C"></param>
        /// <param name="D"></param>
        /// <returns></returns>
        public Point GetIntersectionPoint(Point A, Point B, Point C, Point D)
        {
            // Intersection of line AB with line CD.
            double deltaABY = B.Y - A.Y;
            double deltaABX = B.X - A.X;
            double deltaCDY = D.Y - C.Y;
            double deltaCDX = D.X - C.X;
            // Parallel or coinciding lines return (0,0), which cannot be told apart from a real
            // crossing at the origin.
            if (deltaABY * deltaCDX == deltaCDY * deltaABX)
                return new Point(0, 0);

            double x = (((C.Y - A.Y) * deltaABX * deltaCDX) + (deltaABY * deltaCDX * A.X) - (deltaCDY * deltaABX * C.X)) / (deltaABY * deltaCDX - deltaCDY * deltaABX);
            // Divides by deltaABX. A vertical AB gives NaN or infinity here.
            double y = A.Y + ((deltaABY / deltaABX) * (x - A.X));
            return new Point(x, y);
        }

        /// <summary>
        /// Присоединение элементов к AdoringCanvas
        /// </summary>
        protected override void AttachElements()
        {
            base.AttachElements();
            // A new summary list is made for each attach. Its style follows SummaryItemsStyle
            // through the binding.
            SummaryControl = new ItemsControl();
            var bindingSummaryItemsStyle = new Binding
            {
                Source = this,
                Path = new PropertyPath("SummaryItemsStyle")
            };

            SummaryControl.SetBinding(ItemsControl.StyleProperty, bindingSummaryItemsStyle);
            AdorningCanvas.Children.Add(SummaryControl);
            // A z-index of 120 keeps the summary above the crosshair elements on the canvas.
            Panel.SetZIndex(SummaryControl, 120);
        }

        /// <summary>
        /// Позиционирование SummaryControl
        /// </summary>
        /// <param name="pointx"></param>
        /// <param name="series"></param>
        private void PositionSummaryControl(double pointx, ChartSeries series)
        {
            var seriesClipRect = ChartArea.SeriesClipRect;
            var baseSeries2D = series as ISupportAxes;
            if (baseSeries2D == null)
            {
                return;
            }
            // Turns the summary's pixel width into an axis value, truncated to a whole number.
            var width = Math.Truncate(ChartArea.PointToValue(baseSeries2D.ActualXAxis, new Point(SummaryControl.ActualWidth, 0)));
            // Near the left edge the summary goes right of the cursor. Otherwise it sits at the
            // left of the plot area.
            if (pointx < seriesClipRect.Left + width)
            {
                Canvas.SetLeft(SummaryControl, pointx + SummaryControl.ActualWidth);
                Canvas.SetTop(SummaryControl, Convert.ToDouble(ChartArea.SeriesClipRect.Top));
            }
            else
            {
                Canvas.SetLeft(SummaryControl, ChartArea.SeriesClipRect.Left);
                Canvas.SetTop(SummaryControl, Convert.ToDouble(ChartArea.SeriesClipRect.Top));
            }
        }

        /// <summary>
        /// Фуекция генерации лэйбла
        /// </summary>
        /// <param name="pointInfo"></param>
        /// <param name="axis"></param>
        protected override void GenerateLabel(ChartPointInfo pointInfo, ChartAxis axis) { }

        /// <summary>
        /// Идентификатор зависимости для свойства SummaryItemsStyle.
        /// </summary>
        public static readonly DependencyProperty SummaryItemsStyleProperty =
            DependencyProperty.Register("SummaryItemsStyle", typeof(Style), typeof(CustomCrossHairbehavior), new PropertyMetadata(null));
    }
}
