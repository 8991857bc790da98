/*
 * Code-behind for an oscilloscope-style view that plots live sensor values on a Syncfusion chart
 * and also defines an OxyPlot tracker manipulator and hit result. Start/Stop subscribes
 * DataReceived to DiagnosticPointEvent, resets the line view models and creates a fresh
 * DiagnosticLog. Each received batch is timestamped against that log's Timestamp, then queued to
 * the dispatcher, where matching lines get the value and the log gets a row. DataChanged from the
 * view model rebinds chart series through SetSfChartItemSources. XAxis_ActualRangeChanged holds
 * the visible window at Resolution wide. Context menus on the "fuelavg" and "gasavg" widgets list
 * per-injector lines and reset their CheckedInMenuItem flags together.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using Aura.Comm;
using Aura.Comm.ViewModels;
using Aura.Core.Common;
using Aura.Core.Controls;
using Aura.Core.Extensions;
using Aura.Core.Models;
using Aura.Core.Properties;
using Aura.Diagnostic.Models;
using Aura.Diagnostic.ViewModels;
using Syncfusion.UI.Xaml.Charts;
using OxyPlot;
using OxyPlot.Series;
using Aura.Diagnostic.Resources;
using System.Windows.Controls;

namespace Aura.Diagnostic.Views
{
    public partial class OscillographView
    {
        #region Fields
        /// <summary>
        /// Assigned once in the constructor and shared by every handler below; it is also the
        /// DataContext.
        /// </summary>
        private readonly OscillographViewModel _viewModel;
        /// <summary>
        /// Serializes the timestamp calculation and the dispatcher scheduling in DataReceived; no
        /// other code takes this lock.
        /// </summary>
        private object _lockObject = new object();

        /// <summary>
        /// Tracks the data point nearest the mouse X in the first visible series and copies the Y
        /// values at that same index, from every series, into the matching enabled line view
        /// models.
        /// </summary>
        public class WpbTrackerManipulator : TrackerManipulator
        {
            #region Fields
            /// <summary>
            /// Chosen in Started and cleared in Completed; while it is null, Delta only hides the
            /// tracker.
            /// </summary>
            private DataPointSeries CurrentSeries;

            /// <summary>
            /// Supplies LineGraphs, which size the values buffer and are matched to series by
            /// title.
            /// </summary>
            private OscillographViewModel ViewModel;

            public static double Time;
            public static ScreenPoint Position;
            #endregion
            public WpbTrackerManipulator(IPlotView plotView, OscillographViewModel viewModel) : base(plotView)
            {
                ViewModel = viewModel;
                // Lets the tracker leave the series it started on, and turns off snapping to data
                // points and points-only tracking.
                base.LockToInitialSeries = false;
                base.Snap = false;
                base.PointsOnly = false;
            }
            #region Public Methods
            public override void Completed(OxyMouseEventArgs e)
            {
                base.Completed(e);
                // Marking the event handled stops other handlers from reacting to the same mouse
                // release.
                e.Handled = true;
                // Clearing the series makes any later Delta hide the tracker until a new Started
                // picks a series again.
                CurrentSeries = null;
                PlotView.HideTracker();
            }

            public override void Delta(OxyMouseEventArgs e)
            {
                base.Delta(e);
                e.Handled = true;
                if (this.CurrentSeries == null)
                {
                    base.PlotView.HideTracker();
                    return;
                }
                PlotModel actualModel = base.PlotView.ActualModel;
                if (actualModel == null)
                {
                    return;
                }
                OxyRect plotArea = actualModel.PlotArea;
                if (plotArea.Contains(e.Position.X, e.Position.Y))
                {
                    // Converts the screen position into data coordinates and keeps only X, the
                    // time under the cursor.
                    double time = this.CurrentSeries.InverseTransform(e.Position).X;//наша точка

                    // The as cast yields null for any other ItemsSource type; the null-conditional
                    // below then skips the whole update.
                    Collection<DataPoint> points = (this.CurrentSeries.ItemsSource as Collection<DataPoint>);//массив точек
                    // Nearest point by absolute X distance. With points at X 0.1, 0.2 and 0.3 and
                    // time 0.24, the distances are 0.14, 0.04 and 0.06, so 0.2 wins. On a tie
                    // OrderBy is stable, so the earlier point is kept.
                    var minDistance = points?.Select(n => new { n, distance = Math.Abs(n.X - time) })
                    .OrderBy(p => p.distance).FirstOrDefault();
                    if (minDistance != null)
                    {
                        DataPoint n = minDistance.n;
                        // A nearest point lying exactly at (0,0) is ignored, so no values are
                        // pushed for it.
                        if (n.X != 0 || n.Y != 0)
                        {
                            // IndexOf returns the first equal point. The same index is then read
                            // from every series, so each series needs at least index+1 points.
                            int index = points.IndexOf(n);
                            // Cast throws if any series in the model is not a DataPointSeries.
                            var allSeries = base.PlotView.ActualModel.Series.Cast<DataPointSeries>();
                            // One slot per line graph, filled in series order.
                            double[] values = new double[ViewModel.LineGraphs.Count];
                            int valueIndex = 0;
                            if (index != -1)
                                foreach (DataPointSeries series in allSeries)
                                {
                                    values[valueIndex++] = (series.ItemsSource as Collection<DataPoint>)[index].Y;
                                    // Series and line view models are paired by title text, and
                                    // only enabled lines receive the value.
                                    LineGraphViewModel lineGraphViewModel = ViewModel.LineGraphs.FirstOrDefault(x => x.Title.GetValue() == series.Title);
                                    if (lineGraphViewModel != null && lineGraphViewModel.IsEnabled)
                                    {
                                        lineGraphViewModel.Value = (series.ItemsSource as Collection<DataPoint>)[index].Y;
                                    }
                                }
                            // The tracker stays visible only while the left button is held.
                            if (Mouse.LeftButton != MouseButtonState.Pressed)
                            {
                                PlotView.HideTracker();
                            }
                            // Rebinds left mouse down to the Track command on every delta that
                            // reached a point.
                            PlotView.ActualController.BindMouseDown(OxyMouseButton.Left, PlotCommands.Track);
                        }
                    }
                }
            }

            public override void Started(OxyMouseEventArgs e)
            {
                base.Started(e);
                // Picks the first visible series; the result is null if none is visible or the
                // first visible one is not a DataPointSeries.
                this.CurrentSeries = PlotView?.ActualModel?.Series?.FirstOrDefault(s => s.IsVisible) as DataPointSeries;
                // Calls the base Delta, not the override, so the base tracker reacts at the press
                // position without waiting for movement.
                base.Delta(e);
            }
            #endregion
        }


        /// <summary>
        /// Carries a numeric array whose entries are exposed as fixed-width strings through the
        /// indexer below.
        /// </summary>
        public class WpbTrackerHitResult : TrackerHitResult
        {
            #region Public Properties

            public double[] Values { get; private set; }


            #endregion

            public WpbTrackerHitResult(double[] values)
            {
                Values = values;
            }

            #region Public Indexers

            /// <summary>
            /// Exposed under the indexer name ValueString. Entries are right-aligned in 7
            /// characters. Indexes 1 and 4 show no decimals and three trailing spaces, so 12.0
            /// becomes "  12   ". Every other index shows one or two decimals, so 12.0 becomes "
            /// 12.0". An index outside Values throws.
            /// </summary>
            [System.Runtime.CompilerServices.IndexerName("ValueString")]
            public string this[int index]
            {
                get
                {
                    string format = "{0,7:###0.0#}";
                    switch (index)
                    {
                        case 1:
                        case 4:
                            format = "{0,7:###0   }";
                            break;
                    }
                    return string.Format(format, Values[index]);
                }
            }

            #endregion
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="OscillographView"/> class.
        /// </summary>
        public OscillographView(OscillographViewModel viewModel)
        {
            InitializeComponent();
            // The same view model serves as binding source and as the target of the code-behind
            // calls.
            DataContext = _viewModel = viewModel;
            // DataChanged may be raised off the UI thread, so its handler marshals through the
            // dispatcher.
            _viewModel.DataChanged += _viewModel_DataChanged;
        }

        /// <summary>
        /// Gets a value indicating whether this instance has parameters.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has parameters; otherwise, <c>false</c>.
        /// </value>
        public bool HasParameters
        {
            // Forwards to the view model without caching.
            get { return _viewModel.HasParameters; }
        }


        void _viewModel_DataChanged(object sender, DataChangedEventArgs e)
        {
            // Forces a full garbage collection on every DataChanged event, before the series are
            // rebound.
            GC.Collect();
            if (_viewModel.IsLoadedPoints)
            {
                // Synchronous Invoke: the raising thread waits until the series are rebound on the
                // UI thread, and only once points are loaded.
                Application.Current.Dispatcher.Invoke(new Action(SetSfChartItemSources));
            }
        }

        /// <summary>
        /// Sets the parameters.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        public void SetParameters([NotNull] IEnumerable<ParameterViewModel> parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            // Series are rebuilt after the view model takes the new parameters. UpdateParameters
            // below refreshes only the context menus.
            _viewModel.SetParameters(parameters);
            SetSfChartItemSources();
        }

        /// <summary>
        /// Updates the parameters.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        public void UpdateParameters([NotNull] IEnumerable<ParameterViewModel> parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            _viewModel.UpdateParameters(parameters);
            UpdateContextMenuItemsSource();
        }

        /// <summary>
        /// For each aggregate widget ("fuelavg", "gasavg"), finds its generated container and the
        /// CheckBox inside the item template. It then clears CheckedInMenuItem on every injector
        /// line of that kind and rebinds the CheckBox menu.
        /// </summary>
        private void UpdateContextMenuItemsSource()
        {
            foreach (LineGraphViewModel lineItem in ItemsControl.Items)
            {
                if (lineItem.Parameter.Key == "fuelavg")
                {
                    FrameworkElement container = ItemsControl.ItemContainerGenerator.ContainerFromItem(lineItem) as FrameworkElement;
                    CheckBox checkBox = ItemsControl.ItemTemplate.FindName("WidgetCheckBoxes", container) as CheckBox;
                    _viewModel.LineGraphs.Where(x => x.Parameter is FuelInjectorViewModel).ForEach(y => y.CheckedInMenuItem = false);
                    // && binds tighter than ||, so the menu lists visible fuel injector lines plus
                    // the fake "fuelavg" line itself.
                    checkBox.ContextMenu.ItemsSource = _viewModel.LineGraphs.Where(x => x.Parameter is FuelInjectorViewModel && x.Parameter.IsVisible
                                                                                        || x.Parameter is FakeParameterViewModel && x.Parameter.Key == "fuelavg");
                }

                if (lineItem.Parameter.Key == "gasavg")
                {
                    FrameworkElement container = ItemsControl.ItemContainerGenerator.ContainerFromItem(lineItem) as FrameworkElement;
                    CheckBox checkBox = ItemsControl.ItemTemplate.FindName("WidgetCheckBoxes", container) as CheckBox;
                    _viewModel.LineGraphs.Where(x => x.Parameter is GasInjectorViewModel).ForEach(y => y.CheckedInMenuItem = false);
                    // Same rule for gas: visible gas injector lines plus the fake "gasavg" line.
                    checkBox.ContextMenu.ItemsSource = _viewModel.LineGraphs.Where(x => x.Parameter is GasInjectorViewModel && x.Parameter.IsVisible
                                                                                        || x.Parameter is FakeParameterViewModel && x.Parameter.Key == "gasavg");
                }
            }
        }

        private void BaseView_Loaded(object sender, RoutedEventArgs e)
        {
            // Scope mode stays on until OscillographView_OnUnloaded turns it off.
            AppView.IsScopeMode = true;
            if (_viewModel.InitializeCommand.CanExecute(null))
            {
                _viewModel.InitializeCommand.Execute(null);
            }
            // Focus on the Start button lets Space and F-keys reach the key handler at once.
            Keyboard.Focus(StartButton);

            // Restores per-line visibility saved in "ws.xml". Entries must have Type
            // "OscillographViewModel" and match the parameter key; lines without an entry keep
            // their current IsEnabled. A null result skips the restore.
            var settings =
                (ThreadSafeObservableCollection<WidgetSetting>)Serializer.DeserializeObjectFromFile(typeof(ThreadSafeObservableCollection<WidgetSetting>), "ws.xml");
            if (settings != null)
            {
                foreach (LineGraphViewModel lineItem in _viewModel.LineGraphs)
                {
                    WidgetSetting settingItem = settings.FirstOrDefault(x => x.Type == "OscillographViewModel" && x.Key == lineItem.Parameter.Key);
                    if (settingItem != null)
                    {
                        lineItem.IsEnabled = settingItem.IsVisible;
                    }
                }
            }
            // Registers the recolor callback so later theme changes restyle the grid, then applies
            // the current theme right away.
            CommunicationModule.ColorOscTab = this.ColorOscTab;
            ColorOscTab(CommunicationModule.ThemeName);
        }
        /// <summary>
        /// "Dark" gives gray major grid lines, and "Light" gives RGB 211,211,211. Any other name
        /// leaves the styles unchanged. Each axis gets its own new Style of thickness 1.
        /// </summary>
        private void ColorOscTab(string target)
        {
            if (target == "Dark")
            {
                foreach (NumericalAxis axis in SyncChart.Axes)
                {
                    var axisLineStyle = new Style
                    {
                        TargetType = typeof(Line),
                    };
                    axisLineStyle.Setters.Add(new Setter(Line.StrokeProperty, Brushes.Gray));
                    axisLineStyle.Setters.Add(new Setter(Line.StrokeThicknessProperty, 1.0));
                    axis.MajorGridLineStyle = axisLineStyle;
                }
            }
            else if (target == "Light")
            {
                foreach (NumericalAxis axis in SyncChart.Axes)
                {
                    var axisLineStyle = new Style
                    {
                        TargetType = typeof(Line),
                    };
                    axisLineStyle.Setters.Add(new Setter(Line.StrokeProperty, new SolidColorBrush(Color.FromRgb(211, 211, 211))));
                    axisLineStyle.Setters.Add(new Setter(Line.StrokeThicknessProperty, 1.0));
                    axis.MajorGridLineStyle = axisLineStyle;
                }
            }
        }
        private void OscillographView_OnKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Maps function keys to line indexes by their offset from F1: F1 gives 0 and F3
                // gives 2, toggling the third line. Keys before F1 give negative values and are
                // ignored.
                int keyFnumber = (int)(e.Key) - (int)(Key.F1);
                if (keyFnumber >= 0 && keyFnumber < _viewModel.LineGraphs.Count())
                {
                    LineGraphViewModel hotkeyBinding = _viewModel.LineGraphs[keyFnumber];
                    if (hotkeyBinding != null)
                    {
                        hotkeyBinding.IsEnabled = hotkeyBinding.IsEnabled ? false : true;
                        e.Handled = true;
                    }
                }

                if(e.Key == Key.Space)
                {
                    // Space toggles acquisition the same way as the Start/Stop button.
                    this.StartStopOSC_Click(null, null);
                    e.Handled = true;
                }
            }
            catch (Exception) { }
        }

        private void OscillographView_OnUnloaded(object sender, RoutedEventArgs e)
        {
            AppView.IsScopeMode = false;
            // Ends scope mode and asks the view model to release its resources.
            _viewModel?.ReleaseResources();
        }

        private void BaseView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        #region Event Handlers
        /// <summary>
        /// Right-click shows the widget's context menu only while its CheckBox is checked. The menu
        /// is rebuilt when InjectorCount differs from the item count minus one, the extra item
        /// being the aggregate line. With 4 injectors and 5 items, no rebuild happens. An unchecked
        /// box collapses the menu.
        /// </summary>
        private void WidgetCheckBoxes_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            if (checkBox.IsChecked.Value)
            {
                if (checkBox.ContextMenu != null && checkBox.ContextMenu.HasItems)
                {
                    checkBox.ContextMenu.Visibility = Visibility.Visible;
                    if (_viewModel.InjectorCount != (checkBox.ContextMenu.Items.Count - 1))
                    {
                        UpdateContextMenuItemsSource();
                    }
                }
            }
            else if (checkBox.ContextMenu != null && checkBox.ContextMenu.HasItems)
            {
                checkBox.ContextMenu.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// For the aggregate lines, the line's own CheckedInMenuItem follows IsEnabled. Disabling
        /// the aggregate also unchecks every injector line of the same kind.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = (sender as CheckBox);
            LineGraphViewModel lineModel = checkBox.DataContext as LineGraphViewModel;
            if (lineModel.Parameter.Key == "gasavg")
            {
                if (lineModel.IsEnabled)
                {
                    lineModel.CheckedInMenuItem = true;
                }
                else
                {
                    lineModel.CheckedInMenuItem = false;
                    _viewModel.LineGraphs.Where(x => x.Parameter is GasInjectorViewModel).ForEach(y => y.CheckedInMenuItem = false);
                }
            }
            if (lineModel.Parameter.Key == "fuelavg")
            {
                if (lineModel.IsEnabled)
                {
                    lineModel.CheckedInMenuItem = true;
                }
                else
                {
                    lineModel.CheckedInMenuItem = false;
                    _viewModel.LineGraphs.Where(x => x.Parameter is FuelInjectorViewModel).ForEach(y => y.CheckedInMenuItem = false);
                }
            }
        }
        #endregion

        /// <summary>
        /// Series are matched to lines by Name equal to the parameter key. A match only has its
        /// ItemsSource replaced. Otherwise the line's own FastLineSeries and
        /// FastScatterBitmapSeries are bound to the same DataSource on X/Y and added, so each line
        /// appears as a line plus scatter points.
        /// </summary>
        private void SetSfChartItemSources()
        {
            foreach (LineGraphViewModel line in _viewModel.LineModels)
            {
                var serie = SyncChart.Series.FirstOrDefault(x => x.Name == line.Parameter.Key);
                if (serie != null)
                {
                    serie.ItemsSource = line.DataSource;
                }
                else
                {
                    FastLineSeries data = new FastLineSeries();
                    data = line.FastLineSeries;
                    data.ItemsSource = line.DataSource;
                    data.XBindingPath = "X";
                    data.YBindingPath = "Y";
                    SyncChart.Series.Add(data);

                    FastScatterBitmapSeries data1 = new FastScatterBitmapSeries();
                    data1 = line.FastScatterBitmapSeries;
                    data1.ItemsSource = line.DataSource;
                    data1.XBindingPath = "X";
                    data1.YBindingPath = "Y";
                    SyncChart.Series.Add(data1);
                }
            }
        }

        private void XAxis_ActualRangeChanged(object sender, ActualRangeChangedEventArgs e)
        {
            // Leaves the range alone during scrolling, so user panning is not overridden.
            if (e.IsScrolling)
            {
                return;
            }
            if (_viewModel.IsStarted)
            {
                // Prefers a started line, then an enabled one, as the reference for the newest X.
                var line = _viewModel.LineModels.FirstOrDefault(x => x.IsStarted);
                if (line == null)
                {
                    line = _viewModel.LineModels.FirstOrDefault(x => x.IsEnabled);
                }
                if (line != null)
                {
                    var pointItems = line.DataSource as Collection<DataPoint>;

                    if (pointItems.Count > 0)
                    {
                        // Follows the newest point. With Resolution 10, last X 25 and
                        // ActualMaximum 20, the maximum becomes 25 and the visible minimum 15.
                        // Otherwise the window is pinned to 0..Resolution.
                        if (pointItems.LastOrDefault().X >= (double)e.ActualMaximum)
                        {
                            e.ActualMaximum = pointItems.LastOrDefault().X;
                            e.VisibleMinimum = (double)e.ActualMaximum - (double)_viewModel.Resolution;
                        }
                        else
                        {
                            e.ActualMaximum = (double)_viewModel.Resolution;
                            e.VisibleMinimum = Convert.ToDouble(e.ActualMaximum) - _viewModel.Resolution;
                        }
                    }
                    else
                    {
                        // With no points yet, the window spans the 100 units below the current
                        // maximum.
                        e.VisibleMinimum = (double)e.ActualMaximum - 100;
                    }
                }
            }
            else
            {
                var line = _viewModel.LineModels.FirstOrDefault(x => x.IsEnabled);
                if (line != null)
                {
                    var pointItems = line.DataSource as Collection<DataPoint>;

                    if (pointItems?.Count > 0)
                    {
                        // When stopped with data beyond Resolution, the full range extends to the
                        // last point but the visible maximum is set to Resolution, showing the
                        // start.
                        if (pointItems.LastOrDefault().X >= _viewModel.Resolution)
                        {
                            e.ActualMaximum = pointItems.LastOrDefault().X;
                            e.VisibleMaximum = (double)_viewModel.Resolution;
                        }
                    }
                }
            }
        }

        private void DataReceived(IEnumerable<ParameterViewModel> sensorViewModels)
        {
            try
            {
                // A batch arriving after stop unsubscribes this handler and zeros every line
                // instead of plotting.
                if(!_viewModel.IsStarted)
                {
                    try
                    {
                        _viewModel._eventAggregator.GetEvent<DiagnosticPointEvent>().Unsubscribe(DataReceived);
                        _viewModel.IsStarted = false;
                    }
                    catch (Exception) { }
                    _viewModel.LineModels.ForEach(x => x.IsStarted = false);

                    _viewModel.LineModels.ForEach(x => x.Value = 0);

                    return;
                }

                lock (_lockObject)
                {
                    TimeSpan stamp = DateTime.Now - _viewModel._bufferLog.Timestamp;//need for log
                    // Seconds since the log started, rounded to 5 places for the chart:
                    // 1.234567891 becomes 1.23457. The log row below uses the unrounded value.
                    Double totalSeconds = Math.Round(stamp.TotalSeconds, 5);
                    // Background priority queues the plotting behind pending UI work. The lock
                    // covers only the scheduling, not the queued work.
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                    {
                        foreach (var sensorViewModel in sensorViewModels)
                        {
                            // Only sensors that have a line are plotted and logged as line values;
                            // the rest of the batch is ignored.
                            LineGraphViewModel line = _viewModel.LineGraphs.FirstOrDefault(x => x.Parameter.Id == sensorViewModel.Id);
                            if (line != null)
                            {

                                line.AddValue((double)sensorViewModel.Value, totalSeconds);
                                line.Value = (double)sensorViewModel.Value;
                            }
                        }
                        //handle log
                        _viewModel._bufferLog.AddPoint(_viewModel.LineGraphs.Select(x => (decimal)x.Value), stamp.TotalSeconds);
                    }));  
                    GC.Collect();
                }
            }
            catch (Exception) { }
        }

        private void StartStopOSC_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.IsStarted)
            {
                if (_viewModel.StopCommand.CanExecute(null))
                {
                    try
                    {
                        // Stopping unsubscribes DataReceived, clears IsStarted, and resets every
                        // line's started flag and value. An exception while unsubscribing is
                        // swallowed.
                        _viewModel._eventAggregator.GetEvent<DiagnosticPointEvent>().Unsubscribe(DataReceived);
                        _viewModel.IsStarted = false;
                    }
                    catch (Exception) { }
                    
                    _viewModel.LineGraphs.ForEach(x => x.IsStarted = false);
                    _viewModel.LineGraphs.ForEach(x => x.Value = 0);
                }
            }
            else
            {
                if (_viewModel.StartCommand.CanExecute(null))
                {
                    // Starting clears the view first so new points begin at the new log's
                    // timestamp.
                    _viewModel.ClearView(true);
                    _viewModel.LineGraphs.ForEach(x => x.IsStarted = true);
                    // The header lists parameter keys in line order: keys rpm and map give
                    // "timestamp;rpm;map".
                    _viewModel._bufferLog = new DiagnosticLog() { Comment = "timestamp;" + String.Join(";", _viewModel.LineGraphs.Select(x => x.Parameter.Key)) };
                    // Subscribes with true as the second argument, before IsStarted is set.
                    _viewModel._eventAggregator.GetEvent<DiagnosticPointEvent>().Subscribe(DataReceived, true);
                    _viewModel.IsStarted = true;
                }
            }
        }

        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.ClearCommand.CanExecute(null))
            {
                try
                {
                    _viewModel.ClearView(true);
                    // Zeros all diagnostics except injector control, injector timing,
                    // all-parameters and correction view models and the "injectorcheck" key. The
                    // query is deferred, so it is evaluated again by the loop below.
                    var diagnostics = _viewModel.DiagnosticViewModels.Where(x =>
                            !(x is InjectorControlParameterViewModel)
                            && !(x is InjectorTimingParameterViewModel)
                            && !(x is AllParametersViewModel)
                            && !(x is CorrectionParameterViewModel)
                            && x.Key != "injectorcheck");
                    diagnostics.ForEach(x => x.Value = decimal.Zero);
                    foreach (var sensorViewModel in diagnostics)
                    {
                        // For each zeroed diagnostic with a matching line series, appends a point
                        // at X -1 whose Y is the axis minimum, or 0 when the axis is not
                        // numerical.
                        var item = SyncChart.Series.FirstOrDefault(x => x.Name == sensorViewModel.Key) as FastLineSeries;
                        if (item != null)
                        {
                            var yAxis = item.YAxis as NumericalAxis;
                            (item.ItemsSource as Collection<DataPoint>).Add(new DataPoint(-1, yAxis?.Minimum ?? 0));
                        }
                    }
                }
                catch (Exception) { }
            }
        }

        private void ImportButton_Click(object sender, RoutedEventArgs e)
        {
            // The import runs only when the view model's command allows it.
            if(_viewModel.ImportCommand.CanExecute(null))
            {
                _viewModel.ImportCommand.Execute(null);
            }
        }
    }
}
