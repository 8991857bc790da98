/*
 * Holds the points of one calibration line and edits them from chart input: it sets or nudges the
 * selected point, shifts the whole line, tilts the part after the selected point, and rescales X
 * when the X maximum changes. Point edits find the model point behind the selected chart point by
 * exact X and Y match in the parent's LineDataSource, while the X rescale works on this collection
 * itself. Results are clamped to per-mode bounds, and a hard chart invalidation is then published
 * through the event aggregator. BeginEdit, EndEdit and CancelEdit bracket an edit: EndEdit and
 * CancelEdit zero the move and tilt baselines, and CancelEdit restores the X maximum captured at
 * BeginEdit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Forms.DataVisualization.Charting;
using Aura.Core.Common.Interfaces;
using Aura.Core.Exceptions;
using Aura.Core.Models;
using Aura.Installation.ViewModels.Steps;
using Microsoft.Practices.Prism.Events;
using CommonServiceLocator;
using Syncfusion.UI.Xaml.Charts;


namespace Aura.Installation.Models.Correction
{
    /// <summary>
    /// The collection's own items are what OnXMaximumChanged rescales and what EndEdit and
    /// CancelEdit invalidate; point setting and line moves go through Parent.LineDataSource
    /// instead.
    /// </summary>
    public class LineControlViewModel : ThreadSafeObservableCollection<CalibrationPointViewModel>, IEditableObject
    {
        /// <summary>
        /// The parent is required because most members read its mode flags or data source. The
        /// event aggregator is resolved from the service locator here, so it must be registered
        /// before construction.
        /// </summary>
        public LineControlViewModel(LineCalibrationViewModel parent)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }
            EventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
            Parent = parent;
        }

        public FastLineSeries FastLineSeries { get; set; }

        /// <summary>
        /// Y grid step for the chart: 5 outside multiplier mode and 0.4 inside it.
        /// </summary>
        public double YInterval
        {
            get
            {
                if (Parent.IsMultiplierMode == false)
                {
                    return 5;
                }

                return 0.4;
            }
        }

        /// <summary>
        /// Running Y ceiling for multiplier mode. It starts at 2 and, through the YMaximum getter
        /// and setter, only grows unless WasReseted is set.
        /// </summary>
        private double _yMaximum = 2;

        public LineCalibrationViewModel Parent { get; private set; }

        private IEventAggregator EventAggregator { get; set; }

        /// <summary>
        /// Last slider value that MoveLine applied. MoveLine shifts only by the difference from it,
        /// and EndEdit and CancelEdit set it back to zero.
        /// </summary>
        public decimal MoveValue { get; private set; }

        /// <summary>
        /// Last slider value that TiltLine applied, used the same way as MoveValue.
        /// </summary>
        public decimal TiltValue { get; private set; }

        /// <summary>
        /// GetPoint finds the model point behind this chart point by exact value match, so its X
        /// and Y must be updated after every change to that point.
        /// </summary>
        public DataPoint SelectedPoint { get; set; }

        public DataPoint HoveredPoint { get; set; }

        /// <summary>
        /// X maximum that CancelEdit restores; BeginEdit, EndEdit and CancelEdit set it.
        /// </summary>
        private double _xOldMaximum = 25;

        /// <summary>
        /// In multiplier mode the ceiling is 4 for a full group; otherwise it is the larger of the
        /// stored ceiling and the line's highest Y, stored back so reads never lower it. For
        /// example, a stored 2 and a highest point at 2.6 give 2.6 from then on. Outside multiplier
        /// mode the ceiling is fixed at 32.
        /// </summary>
        public double YMaximum
        {
            get
            {
                if (Parent.IsMultiplierMode == true)
                {
                    if (Parent.IsFullGroup == true)
                    {
                        return 4;
                    }

                    var actual = GetYMax();
                    if (actual > _yMaximum)
                    {
                        return _yMaximum = actual;
                    }

                    return _yMaximum;
                }
                return 32;
            }
            // Lower values are ignored unless WasReseted is set. The getter ignores the stored
            // value outside multiplier mode.
            set
            {
                if (value < _yMaximum && WasReseted == false)
                {
                    return;
                }

                _yMaximum = value;
                OnPropertyChanged(new PropertyChangedEventArgs("YMaximum"));
            }
        }

        private double _xMaximum;

        public double XMaximum
        {
            get { return _xMaximum; }
            // Outside a reset, parent notifications are switched off while the points are
            // rescaled, so the parent gets one notification at the end instead of one per point
            // change.
            set
            {
                if (WasReseted == true)
                {
                    _xMaximum = value;
                    OnXMaximumChanged();
                }
                else
                {
                    _xMaximum = value;
                    Parent.NotifyParameter = false;
                    OnXMaximumChanged();
                    Parent.NotifyParameter = true;
                    Parent.NotifyParameterChanged();
                }
            }
        }

        private bool _wasReseted;

        /// <summary>
        /// Lets YMaximum accept lower values and makes XMaximum skip the notification bracket.
        /// </summary>
        public bool WasReseted
        {
            get { return _wasReseted; }
            set { _wasReseted = value; }
        }

        /// <summary>
        /// Clamps the new maximum to 10–25 and rounds it to a whole number. It then scales every
        /// point except the first by one factor so that the last point lands on the maximum, and
        /// re-reads each Y from the line as it was before scaling. For example, with the last point
        /// at 20 and a new maximum of 25 the factor is 1.25, so a point at 8 moves to 10 and takes
        /// the old line's Y at 10.
        /// </summary>
        private void OnXMaximumChanged()
        {
            if (_xMaximum < 10)
            {
                _xMaximum = 10;
            }

            if (_xMaximum > 25)
            {
                _xMaximum = 25;
            }

            // Halves round to the even whole number, so 12.5 becomes 12.
            _xMaximum = Math.Round(_xMaximum, 0);

            // Snapshot of the shape before any point moves. Interpolating against the live points
            // would read values this loop has already rewritten.
            List<Point> points = new List<Point>(this.Select(x => new Point(x.X, x.Y)));

            var last = this.LastOrDefault();
            // Skipped for an empty line or a last X of zero, because the factor divides by the
            // last X; the chart is still invalidated.
            if (last != null && last.X > 0)
            {
                var coef = _xMaximum / last.X;
                last.X = _xMaximum;
                last.Y = GetYValue(points, last.X);

                // The loop starts at 1, so the first point keeps its X. The last point is set
                // exactly to the maximum so the multiplication leaves no drift.
                for (int i = 1; i < Count; i++)
                {
                    var item = this[i];
                    item.X = item.X * coef;
                    if (i == Count - 1)
                    {
                        item.X = _xMaximum;
                    }

                    Console.WriteLine(i + "     " + item.X);

                    item.Y = GetYValue(points, item.X);
                    // A negative Y, which downward extrapolation can produce, is replaced by the
                    // previous point's Y plus 0.1.
                    if (item.Y < 0)
                    {
                        var prevItem = this[i - 1];
                        item.Y = prevItem.Y + 0.1;
                    }
                   
                        if (Parent != null)
                        {
                            // In multiplier mode Y is clamped to 0..YMaximum and raised to at
                            // least 0.4. If Y times X would pass 32, Y is lowered; subtracting
                            // 0.005 before rounding to two places biases that rounding downward.
                            if (Parent.IsMultiplierMode == true)
                            {
                                if (item != null)
                                {
                                    double val = item.Y;

                                    // max value is -32% knock angle
                                    val = Math.Min(val, YMaximum);

                                    // min value is 0% knock angle
                                    val = Math.Max(val, 0);

                                    var prevPoint2 = this[i - 1];

                                    if (prevPoint2 != null)
                                    {
                                        if (Parent.IsMultiplierMode == false)
                                        {
                                            val = Math.Max(val, prevPoint2.Y + 0.1);
                                            if (val > 32)
                                            {
                                                val = 32;
                                            }
                                        }
                                    }

                                    if (val < 0.4)
                                    {
                                        val = 0.4;
                                    }

                                    if (Parent.IsMultiplierMode == true && val * item.X > 32)
                                    {
                                        var digits = Parent.IsMultiplierMode ? 2 : 1;
                                        val = Math.Round(32 / item.X - 0.005, digits);
                                    }

                                    item.Y = val;
                                }
                            }
                            else
                            {
                                // Outside multiplier mode only the 32 ceiling is applied per
                                // point; ordering is enforced after the loop.
                                if (item.Y > 32)
                                {
                                    item.Y = 32;
                                }
                            }
                        }
                    }

                    // Walks from the second-to-last point back to the first and lowers any point
                    // not strictly below its successor to 0.1 under it, so Y rises along the line.
                    // For Ys 5, 7, 6 the 7 becomes 5.9 and the 5 stays. An error is written
                    // through WriteExceptionToLine and ends the pass.
                    if (Parent.IsMultiplierMode == false)
                    {
                        try
                        {
                            var max = this.LastOrDefault().Y;

                            for (int i = Count - 2; i > -1; i--)
                            {
                                if (this[i].Y >= this[i + 1].Y)
                                {
                                    this[i].Y = this[i + 1].Y - 0.1;
                                }
                            }
                        }
                        catch
                        {
                            MethodBase.GetCurrentMethod().WriteExceptionToLine();
                        }
                    }
                
            }
            OnInvalidate(InvalidateType.Hard);
        }

        /// <summary>
        /// Interpolates the old line at xValue between the first point at or past it (from index 1
        /// on) and the point before it. When xValue lies past every point and there are more than
        /// two points, the line through the last two is extended and the new point is appended to
        /// the caller's list, so later calls reuse it. From (10, 4) and (20, 8), a request at 25
        /// adds (25, 10) and returns 10. Returns 0 when no point reaches xValue.
        /// </summary>
        private double GetYValue(IList<Point> points, double xValue)
        {
            if (points.All(x => x.X < xValue) && points.Count > 2)
            {
                var k = (points[points.Count - 1].Y - points[points.Count - 2].Y) / (points[points.Count - 1].X - points[points.Count - 2].X);
                var b = points[points.Count - 1].Y - (k * points[points.Count - 1].X);
                var yValue2 = (k * xValue) + b;
                points.Add(new Point(xValue, yValue2));
            }

            for (int i = 0; i < points.Count; i++)
            {
                Point point = points[i];
                if (point.X >= xValue && i > 0)
                {
                    var p2 = point;
                    var p1 = points[i - 1];
                    var yValue = linear(xValue, p1.X, p2.X, p1.Y, p2.Y);
                    return yValue;
                }
            }

            return 0;
        }

        /// <summary>
        /// When both X values match it returns the mean of the two Y values instead of dividing by
        /// zero.
        /// </summary>
        private static double linear(double x, double x0, double x1, double y0, double y1)
        {
            if ((x1 - x0) == 0)
            {
                return (y0 + y1) / 2;
            }
            return y0 + (x - x0) * (y1 - y0) / (x1 - x0);
        }

        /// <summary>
        /// Wraps both required ECU parameters in a point owned by this line and appends it.
        /// </summary>
        public void Add(IEcuParameter parameterX, IEcuParameter parameterY)
        {
            if (parameterX == null)
            {
                throw new ArgumentNullException("parameterX");
            }

            if (parameterY == null)
            {
                throw new ArgumentNullException("parameterY");
            }

            var calibrationPoint = new CalibrationPointViewModel(parameterX, parameterY, this);
            Add(calibrationPoint);
        }

        /// <summary>
        /// Moves the selected point to (x, y) after clamping it to the chart ranges and its
        /// neighbours. The next point's limits are applied before the previous point's, so the
        /// previous point wins when they conflict. The first point is pinned to X 0 and the last to
        /// the axis maximum. For example, with neighbours (5, 10) and (10, 12) outside multiplier
        /// mode, a request for (12, 15) becomes (9.9, 11.9).
        /// </summary>
        public void SetCurrentPoint(double x, double y)
        {
            if (SelectedPoint != null)
            {
                var point = GetPoint();
                if (point != null)
                {
                    double val = x;
                    double knock = y;

                    // max value is -32% knock angle
                    knock = Math.Min(knock, YMaximum);

                    // min value is 0% knock angle
                    knock = Math.Max(knock, 0);

                    val = Math.Min(val, Parent.XAxisMaximum);

                    val = Math.Max(val, 0);

                    var nextPoint = GetNextPoint();
                    var prevPoint = GetPrevPoint();

                    if (nextPoint != null)
                    {
                        if (!Parent.IsMultiplierMode)
                        {
                            knock = Math.Min(knock, nextPoint.Y - 0.1);
                        }

                        val = Math.Min(val, nextPoint.X - 0.1);
                    }
                    else
                    {
                        val = Parent.XAxisMaximum;
                    }

                    if (prevPoint != null)
                    {
                        if (!Parent.IsMultiplierMode)
                        {
                            knock = Math.Max(knock, prevPoint.Y + 0.1);
                            if (knock > 32)
                            {
                                knock = 32;
                            }
                        }

                        val = Math.Max(val, prevPoint.X + 0.1);
                    }
                    else
                    {
                        val = 0;
                    }

                    if (knock < 0.4)
                    {
                        knock = 0.4;
                    }

                    if (Parent.IsMultiplierMode && knock * val > 32)
                    {
                        var digits = Parent.IsMultiplierMode ? 2 : 1;
                        knock = Math.Round(32 / val - 0.005, digits);
                    }

                    point.X = val;
                    point.Y = knock;

                    // Keeps the chart point equal to the model point so that GetPoint still finds
                    // it on the next call.
                    SelectedPoint.SetValueXY(point.X, new object[] { point.Y });

                    OnInvalidate(InvalidateType.Hard);
                }
            }
        }

        /// <summary>
        /// Adds the deltas to the current model point, applies SetCurrentPoint's clamps, then
        /// passes the selected chart point to the parent. A zero move returns before anything
        /// changes.
        /// </summary>
        public void MoveCurrentPoint(double deltax, double deltay)
        {
            if (SelectedPoint != null)
            {
                if (deltax == 0 && deltay == 0)
                {
                    return;
                }

                var point = GetPoint();
                if (point != null)
                {
                    double val = point.X + deltax;
                    double knock = point.Y + deltay;
                    SetCurrentPoint(val, knock);
                    Parent.SelectedPoint = SelectedPoint;
                }
            }
        }

        /// <summary>
        /// Returns null when nothing is selected, when no point matches, or when the point is
        /// first.
        /// </summary>
        private CalibrationPointViewModel GetPrevPoint()
        {
            var p = GetPoint();
            if (p != null)
            {
                var pointIndex = Parent.LineDataSource.IndexOf(p);
                if (pointIndex - 1 >= 0)
                {
                    return Parent.LineDataSource[pointIndex - 1];
                }
            }

            return null;
        }

        /// <summary>
        /// Matches by exact double equality, so every change to a model point must be copied into
        /// SelectedPoint. When two points share values, the first one is returned.
        /// </summary>
        private CalibrationPointViewModel GetPoint()
        {
            if (SelectedPoint == null)
            {
                return null;
            }

            return Parent.LineDataSource.FirstOrDefault(x => x.X == SelectedPoint.XValue && x.Y == SelectedPoint.YValues[0]);
        }

        /// <summary>
        /// Returns null for the last point, as well as in GetPrevPoint's other cases.
        /// </summary>
        private CalibrationPointViewModel GetNextPoint()
        {
            var p = GetPoint();
            if (p != null)
            {
                var pointIndex = Parent.LineDataSource.IndexOf(p);
                if (pointIndex + 1 < Parent.LineDataSource.Count)
                {
                    return Parent.LineDataSource[pointIndex + 1];
                }
            }

            return null;
        }

        /// <summary>
        /// Invalidates each point in the parent's data source without publishing a chart event.
        /// </summary>
        public void TriggerLine()
        {
            foreach (var item in Parent.LineDataSource)
            {
                item.Invalidate();
            }
        }

        /// <summary>
        /// Shifts every point's Y by the change since the last call, and any point whose new Y
        /// would leave its bounds stays put. Outside multiplier mode the bounds are the neighbours'
        /// current Ys, and the previous neighbour has already moved by then; in multiplier mode the
        /// bounds are 0 and YMaximum. For Ys 2, 4, 6 and a change of +1 outside multiplier mode,
        /// the results are 3, 5 and 7.
        /// </summary>
        public void MoveLine(decimal value)
        {
            // Only the difference from MoveValue, the value last applied, is applied.
            decimal diff = value - MoveValue;
            if (diff == 0)
            {
                return;
            }

            var selected = GetPoint();

            for (int i = 0; i < Parent.LineDataSource.Count; i++)
            {
                var point = Parent.LineDataSource[i];
                double maximum = YMaximum;
                if (Parent.IsMultiplierMode == false)
                {
                    if ((i + 1) < Parent.LineDataSource.Count)
                    {
                        var nextPoint = Parent.LineDataSource[i + 1];
                        maximum = nextPoint.Y;
                    }
                }

                double minimum = 0;
                if (Parent.IsMultiplierMode == false)
                {
                    if ((i - 1) >= 0)
                    {
                        var prevPoint = Parent.LineDataSource[i - 1];
                        minimum = prevPoint.Y;
                    }
                }

                if ((point.Y + (double)diff) > maximum || (point.Y + (double)diff) < minimum)
                {
                    continue;
                }

                point.Y = point.Y + (double)diff;
            }

            // Stored even when points were skipped, so the next call applies only the next change.
            MoveValue = value;
            // The chart point follows its moved point, so GetPoint still finds it.
            if (selected != null)
            {
                SelectedPoint.SetValueXY(selected.X, new object[] { selected.Y });
            }
            OnInvalidate(InvalidateType.Hard);
        }

        /// <summary>
        /// Tilts the points after the selected point, which itself stays put: the n-th point that
        /// moves goes up by n times the change. The bounds are the next point's Y (YMaximum for the
        /// last) and the previous point's Y, or the selected point's Y for the first follower; a
        /// skipped point does not advance the step. Outside multiplier mode, a selected Y of 5,
        /// followers at 6, 8, 10 and a change of 0.5 give 6.5, 9 and 11.5.
        /// </summary>
        public void TiltLine(decimal value)
        {
            if (SelectedPoint == null)
            {
                return;
            }

            // Only the difference from TiltValue, the value last applied, is applied.
            decimal diff = value - TiltValue;

            if (diff == 0)
            {
                return;
            }

            var point = GetPoint();
            if (point == null)
            {
                return;
            }

            // Stored before the loop, so the change counts as applied even if every follower is
            // skipped.
            TiltValue = value;
            var index = Parent.LineDataSource.IndexOf(point);
            List<CalibrationPointViewModel> points = Parent.LineDataSource.Skip(index + 1).ToList();
            double maxY = Parent.LineDataSource[index].Y;
            var diff2 = diff;
            // Nothing is published when the selected point is the last one.
            if (points.Any())
            {
                for (int i = 0; i < points.Count; i++)
                {
                    var p = points[i];
                    double maximum = YMaximum;
                    if (i + 1 < points.Count)
                    {
                        var nextPoint = points[i + 1];
                        maximum = nextPoint.Y;
                    }

                    double minimum = maxY;
                    if (i - 1 >= 0)
                    {
                        var prevPoint = points[i - 1];
                        minimum = prevPoint.Y;
                    }

                    if ((p.Y + (double)diff2) > maximum || (p.Y + (double)diff2) < minimum)
                    {
                        continue;
                    }

                    p.Y = p.Y + (double)diff2;
                    diff2 = diff2 + diff;
                }

                OnInvalidate(InvalidateType.Hard);
            }
        }

        private void OnInvalidate(InvalidateType type)
        {
            EventAggregator.GetEvent<InvalidateChartEvent>().Publish(type);
        }

        /// <summary>
        /// Writes the field directly, so no rescale runs. Max throws on an empty line, so at least
        /// one point must exist.
        /// </summary>
        public void BeginEdit()
        {
            _xOldMaximum = _xMaximum = this.Max(x => x.X);
            OnPropertyChanged(new PropertyChangedEventArgs("XMaximum"));
        }

        /// <summary>
        /// Zeroing the baselines makes the next slider value count from zero, and the current X
        /// maximum becomes the restore point.
        /// </summary>
        public void EndEdit()
        {
            TiltValue = decimal.Zero;
            MoveValue = decimal.Zero;
            _xOldMaximum = _xMaximum;
            foreach (var item in this)
            {
                item.Invalidate();
            }

            OnInvalidate(InvalidateType.Hard);
        }

        /// <summary>
        /// Restores the X maximum through the setter, which scales the points back; the restore
        /// point then takes the clamped, rounded result.
        /// </summary>
        public void CancelEdit()
        {
            if (_xOldMaximum != _xMaximum)
            {
                XMaximum = _xOldMaximum;
                _xOldMaximum = _xMaximum;
            }
            TiltValue = decimal.Zero;
            MoveValue = decimal.Zero;

            foreach (var item in this)
            {
                item.Invalidate();
            }

            OnInvalidate(InvalidateType.Hard);
        }

        /// <summary>
        /// Throws on an empty data source.
        /// </summary>
        public double GetYMax()
        {
            return Parent.LineDataSource.Max(x => x.Y);
        }



    }
}
