/*
 * Provides the interactive calibration chart for a step view, where the points of a correction
 * line are picked, nudged and dragged, and paired fuel and gas points are joined by translucent
 * marker lines. Keyboard and mouse handlers edit the point currently held in the view model's
 * SelectedPoint through LineDataSource. While a key or mouse button is down they hold back
 * immediate saving when AutoSave is on. On release they either write the parameters or cancel
 * them, depending on AskToStopAdaptation. Load wires up the chart series, the theme colours and an
 * InvalidateChartEvent subscription, and unload undoes the subscription and clears the shared pair
 * list.
 */
using Microsoft.Practices.Prism.Events;
using CommonServiceLocator;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Aura.Comm;
using Aura.Core.Common;
using Aura.Core.Common.Interfaces;
using Aura.Installation.Models;
using Aura.Installation.Resources;
using Aura.Installation.ViewModels;
using Aura.Installation.ViewModels.Steps;
using Line = System.Windows.Shapes.Line;
using Point = System.Windows.Point;
using ChartElementType = System.Windows.Forms.DataVisualization.Charting.ChartElementType;
using DataPoint = System.Windows.Forms.DataVisualization.Charting.DataPoint;
using ToolTipEventArgs = System.Windows.Forms.DataVisualization.Charting.ToolTipEventArgs;
using OxyPlot;
using System.Collections.ObjectModel;
using Syncfusion.UI.Xaml.Charts;

namespace Aura.Installation.Views.Steps
{
    /// <summary>
    /// Interaction logic for LineCalibrationView.xaml
    /// </summary>
    public partial class LineCalibrationView
    {
        /// <summary>
        /// Resolved from the service locator on the first load and kept, so that OnUnloaded can
        /// unsubscribe the same aggregator it subscribed to.
        /// </summary>
        private IEventAggregator _eventAggregator;
        /// <summary>
        /// Defaults to false; the load handler sets it from the connection's capabilities.
        /// </summary>
        public static readonly DependencyProperty IsMapButtonVisibleProperty =
    DependencyProperty.Register("IsMapButtonVisible", typeof(bool), typeof(LineCalibrationView), new PropertyMetadata(false));
        // For Dragging Points
        private bool _pointWasMoved;
        /// <summary>
        /// True between a preview mouse-down and mouse-up on the chart; it switches Area_MouseMove
        /// from hover tooltips to dragging the selected point.
        /// </summary>
        private bool _isMouseDown;
        public bool IsMapButtonVisible
        {
            get { return (bool)GetValue(IsMapButtonVisibleProperty); }
            set { SetValue(IsMapButtonVisibleProperty, value); }
        }
        /// <summary>
        /// One popup is shared by all hover and click tooltips, so showing a new one replaces the
        /// previous content.
        /// </summary>
        Popup pop = new Popup();
        private ObservableCollection<OxyPlot.DataPoint> _pairDataPoints { get; set; }
        public LineCalibrationView()
        {
            InitializeComponent();
            // Registers this instance's theme method with CommunicationModule so theme changes
            // made elsewhere can recolour the chart; each new view replaces the previous
            // registration.
            CommunicationModule.ColorLineMapTab = ColorLineMapTab;
        }

        /// <summary>
        /// Null whenever the step's ViewModel is not a LineCalibrationViewModel; most handlers
        /// below dereference it without checking.
        /// </summary>
        private LineCalibrationViewModel LineViewModel => ViewModel as LineCalibrationViewModel;

        public bool IsMultiplierMode
        {
            // Reads through to the view model and yields false when none exists, so it is safe to
            // call before the view model is created.
            get => LineViewModel?.IsMultiplierMode ?? false;
            set
            {
                // Without a view model the assigned value is dropped, not stored.
                if (LineViewModel != null)
                {
                    LineViewModel.IsMultiplierMode = value;
                }
            }
        }
        FrameworkElement fElement;
        /// <summary>
        /// Nudges the selected point with the arrow keys and selects points with the digit keys. A
        /// first press moves by 0.01 and auto-repeat by 0.1, so holding Right for the first event
        /// plus four repeats moves X by 0.01 + 4 × 0.1 = 0.41.
        /// </summary>
        private void LineCalibrationView_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (LineViewModel.SelectedPoint != null)
            {
                // Suppresses the immediate write during the key press; the key-up handler turns it
                // back on and writes once.
                if (StepViewModel.AutoSave)
                {
                    StepViewModel.CanSaveParamtersImidiatly = false;
                }

                if (e.IsRepeat)
                {
                    switch (e.Key)
                    {
                        case Key.Up:
                            LineViewModel.LineDataSource.MoveCurrentPoint(0, 0.1);
                            e.Handled = true;
                            break;

                        case Key.Down:
                            LineViewModel.LineDataSource.MoveCurrentPoint(0, -0.1);
                            e.Handled = true;
                            break;

                        case Key.Left:
                            LineViewModel.LineDataSource.MoveCurrentPoint(-0.1, 0);
                            e.Handled = true;
                            break;

                        case Key.Right:
                            LineViewModel.LineDataSource.MoveCurrentPoint(0.1, 0);
                            e.Handled = true;
                            break;
                    }
                }
                else
                {
                    switch (e.Key)
                    {
                        case Key.Up:
                            LineViewModel.LineDataSource.MoveCurrentPoint(0, 0.01);
                            e.Handled = true;
                            break;

                        case Key.Down:
                            LineViewModel.LineDataSource.MoveCurrentPoint(0, -0.01);
                            e.Handled = true;
                            break;

                        case Key.Left:
                            LineViewModel.LineDataSource.MoveCurrentPoint(-0.01, 0);
                            e.Handled = true;
                            break;

                        case Key.Right:
                            LineViewModel.LineDataSource.MoveCurrentPoint(0.01, 0);
                            e.Handled = true;
                            break;
                    }
                }

                // MoveCurrentPoint changes the data source's own selected point, so it is copied
                // back to keep the view model in step.
                LineViewModel.SelectedPoint = LineViewModel.LineDataSource.SelectedPoint;

                MultiplierUpdate();
            }

            // This guard only covers the digit shortcuts below; the arrow nudges above have
            // already run by this point.
            if (e.OriginalSource is TextBox)
            {
                return;
            }

            // In multiplier mode every digit selects one point further along. For example, key 3
            // calls SelectPoint(3), the fourth point, instead of SelectPoint(2).
            int mapMultiplier = 0;
            if (IsMultiplierMode)
            {
                mapMultiplier = 1;
            }

            switch (e.Key)
            {
                case Key.NumPad1:
                case Key.D1:
                    this.SelectPoint(mapMultiplier + 0);
                    e.Handled = true;
                    break;

                case Key.NumPad2:
                case Key.D2:
                    this.SelectPoint(mapMultiplier + 1);
                    e.Handled = true;
                    break;

                case Key.NumPad3:
                case Key.D3:
                    this.SelectPoint(mapMultiplier + 2);
                    e.Handled = true;
                    break;

                case Key.NumPad4:
                case Key.D4:
                    this.SelectPoint(mapMultiplier + 3);
                    e.Handled = true;
                    break;

                case Key.NumPad5:
                case Key.D5:
                    this.SelectPoint(mapMultiplier + 4);
                    e.Handled = true;
                    break;

                case Key.NumPad6:
                case Key.D6:
                    this.SelectPoint(mapMultiplier + 5);
                    e.Handled = true;
                    break;

                case Key.NumPad7:
                case Key.D7:
                    this.SelectPoint(mapMultiplier + 6);
                    e.Handled = true;
                    break;

                case Key.NumPad8:
                case Key.D8:
                    this.SelectPoint(mapMultiplier + 7);
                    e.Handled = true;
                    break;

                case Key.NumPad9:
                case Key.D9:
                    this.SelectPoint(mapMultiplier + 8);
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// Runs on every key release, not only after arrow nudges. If AskToStopAdaptation agrees,
        /// the parameters are written when AutoSave is on. Otherwise the pending change is
        /// cancelled.
        /// </summary>
        private void LineCalibrationView_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (LineViewModel.AskToStopAdaptation())
            {
                if (StepViewModel.AutoSave)
                {
                    StepViewModel.CanSaveParamtersImidiatly = true;
                    LineViewModel.WriteParametersCommand.Execute(null);
                }
            }
            else
            {
                LineViewModel.CancelParametersCommand.Execute(null);
            }
        }

        /// <summary>
        /// Handles InvalidateChartEvent on the UI thread. Hard recomputes the Y axis maximum, and
        /// Clear empties the shared pair list. Every type then rebuilds the pair lines, so after
        /// Clear only the deletion step has an effect.
        /// </summary>
        private void InvalidateChartFired(InvalidateType type)
        {
            var lineViewModel = ViewModel as LineCalibrationViewModel;
            if (lineViewModel == null)
                return;
            switch (type)
            {
                case InvalidateType.Hard:
                    SetChartBarMaximum(lineViewModel);
                    break;
                case InvalidateType.Clear:
                    LineCalibrationViewModel.PairsToPaint = null;
                    break;
                default:
                    break;
            }
            InvalidatePairLines(lineViewModel);
        }

        /// <summary>
        /// Draws one horizontal annotation per fuel/gas pair in the static PairsToPaint. Each pair
        /// is matched by exact X equality against ValueDivided in the two line sources. A line is
        /// drawn only when the fuel point has an index and both X values are positive.
        /// </summary>
        private void InvalidatePairLines(LineCalibrationViewModel lineViewModel)
        {
            DeletePairLines();
            int count = 0;

            if (LineCalibrationViewModel.PairsToPaint != null)
            {
                foreach (var pair in LineCalibrationViewModel.PairsToPaint)
                {
                    // An exception on one pair is swallowed, so the remaining pairs are still
                    // drawn.
                    try
                    {
                        var foundPointPetrol = lineViewModel.FuelLineDataSource.FirstOrDefault(a => a.X == (double)pair.Key.ValueDivided);
                        int index = lineViewModel.FuelLineDataSource.IndexOf(foundPointPetrol);
                        var foundPointGas = lineViewModel.GasLineDataSource.FirstOrDefault(a => a.X == (double)pair.Value.ValueDivided);
                        if (index > -1 && foundPointPetrol.X > 0 && foundPointGas.X > 0)
                        {
                            count += 1;
                            // An annotation named after the pair key is reused and moved, not
                            // added again.
                            var line = SyncModelChart.Annotations.FirstOrDefault(x => x.Name == pair.Key.Key)
                                                                as HorizontalLineAnnotation;
                            if (line == null)
                            {
                                line = new HorizontalLineAnnotation();
                                line.Y1 = foundPointPetrol.Y;
                                line.Y2 = foundPointGas.Y;
                                // The 0.1 insets pull both ends in from the markers; for a fuel
                                // point at X 2.0 and a gas point at X 3.5, the line runs from 2.1
                                // to 3.4.
                                line.X1 = foundPointPetrol.X + 0.1;
                                line.X2 = foundPointGas.X - 0.1;
                                line.Stroke = Brushes.Red;
                                line.StrokeThickness = 4.0;
                                line.IsHitTestVisible = false;
                                line.Name = pair.Key.Key;
                                line.Opacity = 0.3;
                                SyncModelChart.Annotations.Add(line);
                            }
                            else
                            {
                                line.Y1 = foundPointPetrol.Y;
                                line.Y2 = foundPointGas.Y;
                                line.X1 = foundPointPetrol.X + 0.1;
                                line.X2 = foundPointGas.X - 0.1;
                            }
                        }
                    }
                    catch
                    {
                        //ignore
                    }
                }
                // If fewer than six pairs could be drawn, the shared list is dropped. For example,
                // with four drawn it becomes null, and later invalidations draw nothing until it
                // is set again.
                if (count < 6)
                {
                    LineCalibrationViewModel.PairsToPaint = null;
                }
            }
        }
        /// <summary>
        /// Removes every annotation whose name contains "point", working from a snapshot list.
        /// Nothing is removed unless the chart holds more than four annotations in total.
        /// </summary>
        private void DeletePairLines()
        {
            if (SyncModelChart.Annotations.Count > 4)
            {
                var results = SyncModelChart.Annotations.Where(x => x.Name.Contains("point")).ToList();
                if (results != null && results.Count() > 0)
                {
                    for (int i = results.Count(); i > 0; i--)
                    {
                        SyncModelChart.Annotations.Remove(results[i - 1]);
                    }
                }
            }
        }
        /// <summary>
        /// Engine type 1 gives a Y maximum of 2.4 and any other value gives 1.2. A null engine type
        /// leaves the current maximum unchanged.
        /// </summary>
        private void SetChartBarMaximum(LineCalibrationViewModel lineViewModel)
        {
            lineViewModel.InitializeEngineType();
            if (lineViewModel.EngineType != null)
            {
                if (lineViewModel.EngineType.Value == 1)
                {
                    LineViewModel.MapYaxisMaximum = 2.4;
                }
                else
                {
                    LineViewModel.MapYaxisMaximum = 1.2;
                }
            }
        }

        /// <summary>
        /// This method is used to display ToolTip in chart.
        /// </summary>
        /// <param name="sender">The parameter which hold the information about event source.</param>
        /// <param name="e">Event args value of chart.</param>
        private void Chart1_GetToolTipText(object sender, ToolTipEventArgs e)
        {
            // Only data-point hits get text; other chart elements keep the default tooltip.
            ChartElementType type = e.HitTestResult.ChartElementType;
            if (type == ChartElementType.DataPoint)
            {
                DataPoint point = (e.HitTestResult.Object as DataPoint);
                if (point != null)
                {
                    // N2 rounds both values to two decimals, so X 3.456 and Y 0.8 show as 3.46 and
                    // 0.80 on separate lines.
                    e.Text = string.Format("X: {0:N2}\nY: {1:N2}", point.XValue, point.YValues[0]);
                }
            }
        }

        private void GroupBoxSettings_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs whenever the enabled state flips in either direction, moving keyboard focus to
            // the settings group.
            GroupBoxSettings.Focus();
        }

        private void LineCalibrationView_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Attached on each load and detached in the Unloaded handler, so it is attached at
            // most once at a time as long as every load is paired with an unload.
            PreviewKeyDown += LineCalibrationView_OnPreviewKeyDown;

            if (_eventAggregator == null)
            {
                _eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
            }
            // The final true asks Prism to hold a strong reference to the handler, so it stays
            // subscribed until OnUnloaded unsubscribes it.
            _eventAggregator.GetEvent<InvalidateChartEvent>().Subscribe(InvalidateChartFired, ThreadOption.UIThread, true);
            try
            {
                // The map button is hidden only when the ECU can be queried and reports
                // FunctionVersion 0. With no view model, or no query possible, it is shown. If an
                // exception is thrown, the property keeps its previous value.
                if (LineViewModel != null && LineViewModel.EcuControlService.CanQuery)
                {
                    LineViewModel.IsLoaded = IsVisible;
                    if (LineViewModel.EcuControlService.Connection.FunctionVersion == 0)
                    {
                        IsMapButtonVisible = false;
                    }
                    else
                    {
                        IsMapButtonVisible = true;

                    }
                }
                else
                {
                    IsMapButtonVisible = true;

                }
            }
            catch (Exception)
            {    //Ignore
            }

            try
            {
                var lineViewModel = (LineCalibrationViewModel)ViewModel;
                SetChartBarMaximum(lineViewModel);

            }
            catch (Exception)
            {

                // ignore
            }
            try
            {
                // The method menu item is enabled only when the view has a real width and
                // adaptation is not running.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (ActualWidth > 0 && !AppView.Instance.IsAdaptationStarted)
                    {
                        CommunicationModule.ChangeMethodMenuItem.IsEnabled = true;
                    }
                }));
            }
            catch (Exception)
            {

            }
            //Set Color By Theme
            ColorLineMapTab(CommunicationModule.ThemeName);

            // Runs after the theme colours so the series are wired into a chart that is already
            // styled.
            SetChartItemSources();
        }
        /// <summary>
        /// Binds the line series and the named point and manifold series to the axis named
        /// MapYAxis, and attaches the hover and drag handler. Series that are absent or of another
        /// type are skipped.
        /// </summary>
        private void SetChartItemSources()
        {
            var mapYAxis = SyncModelChart.Axes.FirstOrDefault(x => x.Name == "MapYAxis") as NumericalAxis;
            var isPetrolLegendExist = SyncModelChart.Series.FirstOrDefault(x => x.Name == "GasPetrolLegend") as FastLineSeries;
            // The line source's series is added only while no series named GasPetrolLegend exists;
            // the mouse handlers look that series up by the same name.
            if (isPetrolLegendExist == null)
            {
                SyncModelChart.Series.Add(LineViewModel.LineDataSource.FastLineSeries);
            }
            var petrolPoints = SyncModelChart.Series.FirstOrDefault(x => x.Name == "PetrolPoints") as FastLineSeries;
            if (petrolPoints != null)
            {
                petrolPoints.YAxis = mapYAxis as RangeAxisBase;
            }

            var gasPoints = SyncModelChart.Series.FirstOrDefault(x => x.Name == "GasPoints") as FastLineSeries;
            if (gasPoints != null)
                gasPoints.YAxis = mapYAxis as RangeAxisBase;

            var instantPetrolPoint = SyncModelChart.Series.FirstOrDefault(x => x.Name == "InstantPetrolPoint") as FastLineSeries;
            if (instantPetrolPoint != null)
                instantPetrolPoint.YAxis = mapYAxis as RangeAxisBase;

            var tempPetrolManifoldPoints = SyncModelChart.Series.FirstOrDefault(x => x.Name == "TempPetrolManifoldPoints") as FastScatterBitmapSeries;
            if (tempPetrolManifoldPoints != null)
                tempPetrolManifoldPoints.YAxis = mapYAxis as RangeAxisBase;

            var tempGasManifoldPoints = SyncModelChart.Series.FirstOrDefault(x => x.Name == "TempGasManifoldPoints") as FastScatterBitmapSeries;
            if (tempGasManifoldPoints != null)
                tempGasManifoldPoints.YAxis = mapYAxis as RangeAxisBase;

            // Requires at least one series in the chart. The handler is attached again on every
            // load.
            SyncModelChart.Series[0].Area.MouseMove += Area_MouseMove;
        }
        /// <summary>
        /// Only the exact names "Dark" and "Light" change the colours; any other name leaves the
        /// chart as it is.
        /// </summary>
        public void ColorLineMapTab(string target)
        {
            try
            {
                if (target == "Dark")
                {
                    var temp = new SolidColorBrush(Color.FromRgb(37, 37, 37));
                    SyncModelChart.Background = temp;
                    SyncModelChart.Foreground = Brushes.White;
                }
                else if (target == "Light")
                {
                    SyncModelChart.Background = Brushes.White;
                    SyncModelChart.Foreground = Brushes.Black;
                }
            }
            catch (Exception ex)
            {
                var a = ex.Message;
            }
        }
        /// <summary>
        /// Undoes the load-time setup: it disables the method menu item, drops the event
        /// subscription and clears the static pair list shared through LineCalibrationViewModel.
        /// </summary>
        protected override void OnUnloaded()
        {
            base.OnUnloaded();
            try
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    CommunicationModule.ChangeMethodMenuItem.IsEnabled = false;
                }));
            }
            catch (Exception)
            {

            }
            _eventAggregator?.GetEvent<InvalidateChartEvent>().Unsubscribe(InvalidateChartFired);
            LineCalibrationViewModel.PairsToPaint = null;
        }

        /// <summary>
        /// The new view model takes the current multiplier mode, which is false when no view model
        /// exists yet.
        /// </summary>
        protected override StepViewModel OnCreateViewModel()
        {
            return new LineCalibrationViewModel { IsMultiplierMode = IsMultiplierMode };
        }

        private void MultiplierUpdate()
        {
        }

        /// <summary>
        /// This method is used to select the chart point by using shortcut keys.
        /// </summary>
        /// <param name="index">The index value of selecting point.</param>
        public void SelectPoint(int index)
        {
            if (LineViewModel.LineDataSource.Count > index)
            {
                var item = LineViewModel.LineDataSource.ElementAt(index);
                if (item != null)
                {
                    // The selection is a new WinForms chart point built from the item's X and Y,
                    // not the item itself.
                    DataPoint point = new DataPoint(item.X, item.Y);
                    LineViewModel.SelectedPoint = point;
                }
            }
        }

        /// <summary>
        /// Detaches the key handler attached in the load handler and marks the view model as no
        /// longer loaded.
        /// </summary>
        private void LineCalibrationView_Unloaded(object sender, RoutedEventArgs e)
        {
            PreviewKeyDown -= LineCalibrationView_OnPreviewKeyDown;
            if (LineViewModel != null)
            {
                LineViewModel.IsLoaded = false;
            }
            base.OnUnloaded();
        }

        /// <summary>
        /// Only writes a line to the console.
        /// </summary>
        private void TiltCurve_Click(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("repeat button");
        }

        /// <summary>
        /// Ends a repeat-button press the same way a key release does: it writes when adaptation
        /// may be stopped and AutoSave is on, and cancels otherwise.
        /// </summary>
        private void RepeatButton_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (LineViewModel.AskToStopAdaptation())
            {
                if (StepViewModel.AutoSave)
                {
                    StepViewModel.CanSaveParamtersImidiatly = true;
                    LineViewModel.WriteParametersCommand.Execute(null);
                }
            }
            else
            {
                LineViewModel.CancelParametersCommand.Execute(null);
            }
        }

        /// <summary>
        /// Resets the line only after AskToStopAdaptation agrees. If it does not, nothing happens;
        /// unlike the other release handlers, there is no cancel.
        /// </summary>
        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            if (LineViewModel.AskToStopAdaptation())
            {
                LineViewModel.ResetLineCommand.Execute(null);
            }
        }
        /// <summary>
        /// Shows a value tooltip for the marker under the cursor while no button is down, or drags
        /// the selected point while one is.
        /// </summary>
        private void Area_MouseMove(object sender, MouseEventArgs e)
        {
            if (!_isMouseDown)
            {
                // Bring ToolTip of the Points
                try
                {
                    // The hovered marker's fill selects the source list: the first colour reads
                    // LineDataSource, the second FuelLineDataSource and the third
                    // GasLineDataSource. The adornment container's Tag is the index into that
                    // list.
                    if (e.OriginalSource is System.Windows.Shapes.Ellipse)
                    {
                        System.Windows.Shapes.Ellipse ellipse = e.OriginalSource as System.Windows.Shapes.Ellipse;
                        if (ellipse.Fill.ToString() == "#FFFF0000")
                        {
                            Point p = e.GetPosition(SyncModelChart.Series[1].Area);
                            var localPoint = this.PointFromScreen(p);
                            fElement = e.Device.Target as FrameworkElement;
                            Syncfusion.UI.Xaml.Charts.ChartAdornmentContainer adornementContainer = (Syncfusion.UI.Xaml.Charts.ChartAdornmentContainer)fElement.DataContext;
                            var content = new ContentControl();


                            var point = LineViewModel.LineDataSource.ElementAtOrDefault(Convert.ToInt32(adornementContainer.Tag));
                            content.Content = string.Format("x: {0} {1}y: {2}", point.X.ToString("N2"), Environment.NewLine, point.Y.ToString("N2"));
                            content.ContentTemplate = this.Resources["LineDataSourceTooltip"] as DataTemplate;

                            pop.Child = content;
                            pop.IsOpen = true;
                            pop.Placement = PlacementMode.Mouse;
                        }

                        else if (ellipse.Fill.ToString() == "#FFDB6767")
                        {
                            Point p = e.GetPosition(SyncModelChart.Series[1].Area);
                            var localPoint = this.PointFromScreen(p);
                            fElement = e.Device.Target as FrameworkElement;
                            Syncfusion.UI.Xaml.Charts.ChartAdornmentContainer adornementContainer = (Syncfusion.UI.Xaml.Charts.ChartAdornmentContainer)fElement.DataContext;
                            var content = new ContentControl();
                            var gasPoint = LineViewModel.FuelLineDataSource.ElementAtOrDefault(Convert.ToInt32(adornementContainer.Tag));
                            content.Content = string.Format("x: {0} {1}y: {2}", gasPoint.X.ToString("N2"), Environment.NewLine, gasPoint.Y.ToString("N2"));
                            content.ContentTemplate = this.Resources["LineDataSourceTooltip"] as DataTemplate;

                            pop.Child = content;
                            pop.IsOpen = true;
                            pop.Placement = PlacementMode.Mouse;

                        }
                        else if (ellipse.Fill.ToString() == "#FF5B9BD5")
                        {
                            Point p = e.GetPosition(SyncModelChart.Series[1].Area);
                            var localPoint = this.PointFromScreen(p);
                            fElement = e.Device.Target as FrameworkElement;
                            Syncfusion.UI.Xaml.Charts.ChartAdornmentContainer adornementContainer = (Syncfusion.UI.Xaml.Charts.ChartAdornmentContainer)fElement.DataContext;
                            var content = new ContentControl();
                            var tempPoint = LineViewModel.GasLineDataSource.ElementAtOrDefault(Convert.ToInt32(adornementContainer.Tag));
                            content.Content = string.Format("x: {0} {1}y: {2}", tempPoint.X.ToString("N2"), Environment.NewLine, tempPoint.Y.ToString("N2"));
                            content.ContentTemplate = this.Resources["LineDataSourceTooltip"] as DataTemplate;
                            pop.Child = content;
                            pop.IsOpen = true;
                            pop.Placement = PlacementMode.Mouse;

                        }
                    }
                    else
                        pop.IsOpen = false;
                }
                catch (Exception exc)
                {

                }
            }

            // Dragging Point
            else
            {
                // The tooltip is closed for the whole drag so it does not trail the moving point.
                pop.IsOpen = false;
                try
                {
                    if (LineViewModel.SelectedPoint != null && e.LeftButton == MouseButtonState.Pressed)
                    {
                        _pointWasMoved = true;
                        var area = SyncModelChart.Series.FirstOrDefault(s => s.Name == "GasPetrolLegend") as FastLineSeries;
                        Point cursor = e.GetPosition(area);


                        //get the Y value for the given screen coordinates
                        var chart1YValue = SyncModelChart.PointToValue(area.Area.Axes[1], cursor);

                        //get the X value for the given screen coordinates
                        var chart1XValue = SyncModelChart.PointToValue(area.Area.Axes[2], cursor);

                        // Multiplier mode rounds to two decimals and normal mode to one; a cursor
                        // X of 12.347 becomes 12.35 or 12.3.
                        int curveMultiplier = (IsMultiplierMode) ? 2 : 1;
                        var x = Math.Round(chart1XValue, curveMultiplier);
                        var y = Math.Round(chart1YValue, curveMultiplier);
                        // SetCurrentPoint takes Y before X.
                        LineViewModel.LineDataSource.SetCurrentPoint(y, x);
                        LineViewModel.SelectedPoint = LineViewModel.LineDataSource.SelectedPoint;
                    }
                    else
                    {
                        _pointWasMoved = false;
                    }
                }
                catch (Exception ex)
                {
                    //ignore
                }
            }
        }
        /// <summary>
        /// Starts a press on the chart: it flags dragging, holds back immediate saving, and selects
        /// the clicked correction-line marker. Clicking anywhere other than a marker clears the
        /// selection and the tooltip.
        /// </summary>
        private void SyncModelChart_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            _isMouseDown = true;
            if (StepViewModel.AutoSave)
            {
                StepViewModel.CanSaveParamtersImidiatly = false;
            }

            try
            {
                if (e.OriginalSource is System.Windows.Shapes.Ellipse)
                {
                    System.Windows.Shapes.Ellipse ellipse = e.OriginalSource as System.Windows.Shapes.Ellipse;

                    // Only a red marker, one of the correction line's, is selected. Blue is the
                    // colour given to it further down in this handler, where the others turn red.
                    if (ellipse.Fill.ToString() == "#FFFF0000")
                    {
                        Point p = e.GetPosition(SyncModelChart.Series[1].Area);
                        var localPoint = this.PointFromScreen(p);
                        fElement = e.Device.Target as FrameworkElement;
                        Syncfusion.UI.Xaml.Charts.ChartAdornmentContainer adornementContainer = (Syncfusion.UI.Xaml.Charts.ChartAdornmentContainer)fElement.DataContext;
                        var content = new ContentControl();

                        // The container's Tag indexes both LineDataSource and the series'
                        // Adornments, so the two must stay in the same order.
                        var point = LineViewModel.LineDataSource.ElementAtOrDefault(Convert.ToInt32(adornementContainer.Tag));

                        var area = SyncModelChart.Series.FirstOrDefault(x => x.Name == "GasPetrolLegend") as FastLineSeries;
                        LineViewModel.SelectedPoint = null;

                        DataPoint dataPoint = new DataPoint(point.X, point.Y);
                        LineViewModel.SelectedPoint = dataPoint;
                        // The Tag travels with the selected point so its marker index is kept
                        // alongside its values.
                        LineViewModel.SelectedPoint.Tag = adornementContainer.Tag;

                        SyncModelGrid.Cursor = System.Windows.Input.Cursors.Hand;

                        if (area != null)
                        {
                            foreach (var adornment in area.Adornments)
                            {
                                adornment.Interior = Brushes.Red;
                            }
                            area.Adornments[Convert.ToInt32(adornementContainer.Tag)].Interior = Brushes.Blue;
                            content.Content = string.Format("x: {0} {1}y: {2}", point.X.ToString("N2"), Environment.NewLine, point.Y.ToString("N2"));
                            content.ContentTemplate = this.Resources["LineDataSourceTooltip"] as DataTemplate;

                            pop.Child = content;
                            pop.IsOpen = true;
                            pop.Placement = PlacementMode.Mouse;
                        }
                    }
                }
                else
                {
                    LineViewModel.SelectedPoint = null;
                    pop.IsOpen = false;
                }

            }
            catch (Exception exc)
            {

            }
        }

        /// <summary>
        /// Ends a press: it restores the cursor and leaves drag mode. A write happens only when
        /// adaptation may be stopped, AutoSave is on and a point is selected. If adaptation may not
        /// be stopped, the change is cancelled.
        /// </summary>
        private void SyncModelChart_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            SyncModelGrid.Cursor = Cursors.Arrow;
            _isMouseDown = false;
            if (LineViewModel.AskToStopAdaptation())
            {
                if (StepViewModel.AutoSave && LineViewModel.SelectedPoint != null)
                {
                    StepViewModel.CanSaveParamtersImidiatly = true;
                    LineViewModel.WriteParametersCommand.Execute(null);
                }
            }
            else
            {
                LineViewModel.CancelParametersCommand.Execute(null);
            }
        }

        /// <summary>
        /// While the list is closed, the wheel event is marked handled so scrolling over the box
        /// does not change the X axis choice.
        /// </summary>
        private void XAxisCombobox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!XAxisCombobox.IsDropDownOpen)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// The body is empty and base.OnKeyDown is not called, so key handling rests on the preview
        /// handlers above.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {

        }
    }
}
