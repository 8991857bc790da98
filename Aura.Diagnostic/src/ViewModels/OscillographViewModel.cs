namespace Aura.Diagnostic.ViewModels
{
    using System.Windows;
    using System.Windows.Media;

    using MahApps.Metro.Controls.Dialogs;

    using Microsoft.Win32;
    using Microsoft.Practices.Prism.Events;
    using CommonServiceLocator;
    using Unity;

    using Syncfusion.UI.Xaml.Charts;

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using System.Xml.Serialization;
    using System.Collections.ObjectModel;

    using Aura.Comm.ViewModels;
    using Aura.Core;
    using Aura.Core.Common.Interfaces;
    using Aura.Core.Events;
    using Aura.Core.Extensions;
    using Aura.Core.Models;
    using Aura.Core.MVVM;
    using Aura.Core.Services;
    using Aura.Core.Properties;
    using Aura.Diagnostic.Models;
    using Aura.Diagnostic.Resources;
    using Aura.Diagnostic.Views;

    using OxyPlot;
    using OxyPlot.Axes;
    using OxyPlot.Series;
    using System.Data;
    using System.Globalization;

    /// <summary>
    /// Osc widget view model
    /// </summary>
    public class OscillographViewModel : DiagnosticBaseViewModel
    {
        public readonly IEventAggregator _eventAggregator;
        private readonly IDriverProfileService _driverProfileService;

        private ObservableCollection<LineGraphViewModel> _lineGraphs;

        private readonly ObservableCollection<LineGraphViewModel> _lineModels;

        private readonly object _lockObject = new object();
        public bool IsLoadedPoints = false;

        public DiagnosticLog _bufferLog;

        private NumericalAxis _sfRpmAxis;

        private NumericalAxis _sfTempAxis;

        private NumericalAxis _sfPressureAxis;

        private NumericalAxisVolt _sfVoltAxis;

        public LinearAxis _XAxis;

        private NumericalAxisLambda _sfLambdaAxis;

        private Color[] _colorArray =
        {
            (Color)ColorConverter.ConvertFromString("#2ecc71"),
            (Color)ColorConverter.ConvertFromString("#3498db"),
            (Color)ColorConverter.ConvertFromString("#9b59b6"),
            (Color)ColorConverter.ConvertFromString("#1abc9c"),
            (Color)ColorConverter.ConvertFromString("#f1c40f"),
            (Color)ColorConverter.ConvertFromString("#e67e22"),
            (Color)ColorConverter.ConvertFromString("#e74c3c"),
            (Color)ColorConverter.ConvertFromString("#7f8c8d"),
            (Color)ColorConverter.ConvertFromString("#d35400"),
            (Color)ColorConverter.ConvertFromString("#f32752"),
            (Color)ColorConverter.ConvertFromString("#f01e1e"),
            (Color)ColorConverter.ConvertFromString("#E91E63"),
            (Color)ColorConverter.ConvertFromString("#F44336"),
            (Color)ColorConverter.ConvertFromString("#4A148C"),
            (Color)ColorConverter.ConvertFromString("#2196F3"),
            (Color)ColorConverter.ConvertFromString("#5C6BC0"),
            (Color)ColorConverter.ConvertFromString("#009688"),
            (Color)ColorConverter.ConvertFromString("#CDDC39"),
        };

        private int _resolution = 100;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="eventAggregator">Event aggregator</param>
        /// <param name="driverProfileService"></param>
        public OscillographViewModel(IEventAggregator eventAggregator, IDriverProfileService driverProfileService)
        {
            _eventAggregator = eventAggregator;
            _driverProfileService = driverProfileService;
            _lineGraphs = new ObservableCollection<LineGraphViewModel>();
            _lineModels = new ObservableCollection<LineGraphViewModel>();
            DiagnosticLogs = new ThreadSafeObservableCollection<DiagnosticLogViewModel>();
            InitializeCommand = new AsyncCommand(InitializeCommandExecute, InitializeCommandCanExecute);
            StartCommand = new DelegateCommand(StartCommandExecute, StartCommandCanExecute);
            StopCommand = new DelegateCommand(StopCommandExecute, StopCommandCanExecute);
            ClearCommand = new DelegateCommand(ClearCommandExecute, ClearCommandCanExecute);
            ImportCommand = new AsyncCommand(ImportCommandExecute, ImportCommandCanExecute);
            ExportCommand = new AsyncCommand(ExportCommandExecute, ExportCommandCanExecute);
            _sfRpmAxis = new NumericalAxis()
            {
                Minimum = 0,
                Maximum = (int)10000,
                FontSize = 12,
                LabelFormat = "N0",
                Interval = (int?)1000,
            };
            _sfVoltAxis = new NumericalAxisVolt()
            {
                Minimum = -26,
                Maximum = (int)16,
                FontSize = 12,
                Interval = (int?)2,
                LabelFormat = "0.#",
                OpposedPosition = true,
            };
            _sfLambdaAxis = new NumericalAxisLambda()
            {
                Minimum = (int)0,
                Maximum = (int)1,
                FontSize = 12,
                Interval = (int?)1,
                LabelFormat = "0.#",
                OpposedPosition = true,
                Margin = new Thickness(-23, 0, 0, 0)
            };
            _sfPressureAxis = new NumericalAxis()
            {
                Minimum = 0,
                Maximum = 4,
                FontSize = 12,
                Interval = 0.5,
                LabelFormat = "0.#",
                OpposedPosition = true,
                Margin = new Thickness(-15, 0, 0, 0)
            };
            _sfTempAxis = new NumericalAxis()
            {
                Minimum = -50,
                Maximum = 110,
                Interval = (int)20,
                LabelFormat = "0.##",
                FontSize = 12,
            };
        }

        /// <summary>
        /// Has parameters
        /// </summary>
        public bool HasParameters
        {
            get
            {
                return _lineGraphs != null && _lineGraphs.Count > 0;
            }
        }

        /// <summary>
        /// Resolution
        /// </summary>
        public int Resolution
        {
            get
            {
                // Once the X axis is attached, its Maximum is the value that counts; _resolution
                // is used only before then.
                if (_XAxis != null)
                {
                    return (int)_XAxis.Maximum;
                }

                return _resolution;
            }

            set
            {
                _resolution = value;
                if (_XAxis != null)
                {
                    _XAxis.Maximum = value;
                }

                OnPropertyChanged(() => this.Resolution);
                // Setting Resolution always raises a reset data change so the view redraws over
                // the new range.
                OnDataChanged(true);
            }
        }

        private bool _isEnabledMoveToRightButton;

        public bool IsEnabledMoveToRightButton
        {
            get
            {
                // This is derived from the first enabled line having points; the value stored
                // through the setter is not read here.
                return (_lineGraphs.FirstOrDefault(x => x.IsEnabled)?.DataSource as ObservableCollection<DataPoint>)?.Count > 0;
            }

            set
            {
                _isEnabledMoveToRightButton = value;
                OnPropertyChanged(() => this.IsEnabledMoveToRightButton);
            }
        }

        /// <summary>
        /// DiagnosticLogs
        /// </summary>
        public ObservableCollection<DiagnosticLogViewModel> DiagnosticLogs { get; private set; }

        /// <summary>
        /// Line models
        /// </summary>
        public ObservableCollection<LineGraphViewModel> LineModels => _lineModels;

        /// <summary>
        /// LineGraphs
        /// </summary>
        public ObservableCollection<LineGraphViewModel> LineGraphs => _lineGraphs;
        
        /// <summary>
        /// Can Run Oscilloscope
        /// </summary>
        public bool CanRunOsc
        {
            get { return !IsBusy && EcuControlService.CanQuery; }
        }

        private bool _isStarted;

        public bool IsStarted
        {
            get
            {
                return _isStarted;
            }
            set
            {
                _isStarted = value;
                // The move-to-right button is enabled only while stopped, and only if the getter
                // finds points to show.
                IsEnabledMoveToRightButton = !value;
                OnPropertyChanged(() => this.IsStarted);
            }
        }

        public event EventHandler<DataChangedEventArgs> DataChanged;

        private void OnDataChanged(bool reset = false)
        {
            DataChanged?.Invoke(this, new DataChangedEventArgs(reset));
        }

        /// <summary>
        /// Sort items for osc widget
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private static int OrderOnType(object item)
        {
            if (item is GasInjectorViewModel)
            {
                return 2;
            }

            if (item is FuelInjectorViewModel)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Update visibility
        /// </summary>
        /// <param name="parameters"></param>
        public void UpdateParameters([NotNull] IEnumerable<ParameterViewModel> parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException(nameof(parameters));
            }

            foreach (var sensor in parameters)
            {
                // Parameters with no matching line are ignored, and only IsEnabled is changed.
                var lineGraph = LineGraphs.FirstOrDefault(x => x.Parameter.Key == sensor.Key);

                if (lineGraph != null)
                {
                    lineGraph.IsEnabled = sensor.IsVisible;
                }
            }
        }

        /// <summary>
        /// Set parameters
        /// </summary>
        /// <param name="parameters"></param>
        public void SetParameters([NotNull] IEnumerable<ParameterViewModel> parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException(nameof(parameters));
            }

            // Plain parameters come first, then fuel injectors, then gas injectors (0, 1, 2 in
            // OrderOnType). OrderBy is stable, so the input order is kept within each group.
            var sensorsNew = parameters.OrderBy(OrderOnType);
            var oscWidgetInfo = ParameterTypeService.OscWidgetsInfo;
            foreach (var sensor in sensorsNew)
            {
                var lineGraph = new LineGraphViewModel(sensor);
                // 99 is the default SortId. Injectors get 99 plus their Id so they sort after the
                // listed widgets and in Id order; for example, gas injector 3 gets 102.
                lineGraph.SortId = 99;

                if (sensor is GasInjectorViewModel)
                {
                    // Gas and fuel injectors take their colour from the shared "gasavg" or
                    // "fuelavg" entry. If that entry is missing, FirstOrDefault returns null and
                    // reading .Color throws.
                    lineGraph.Color = oscWidgetInfo.FirstOrDefault(x => x.Key == "gasavg").Color;
                    lineGraph.SortId = 99 + sensor.Id;
                }
                else if (sensor is FuelInjectorViewModel)
                {
                    lineGraph.Color = oscWidgetInfo.FirstOrDefault(x => x.Key == "fuelavg").Color;
                    lineGraph.SortId = 99 + sensor.Id;
                }
                else
                {
                    var osc = oscWidgetInfo.FirstOrDefault(x => x.Key == sensor.Key);
                    if (osc != null)
                    {
                        lineGraph.Color = osc.Color;
                        lineGraph.Title = osc.Title;
                        lineGraph.SortId = osc.SortId;
                    }
                    else
                    {
                        // Parameters with no widget info are drawn in white and keep SortId 99.
                        lineGraph.Color = (Color)ColorConverter.ConvertFromString("#FFFFFF");
                    }
                }

                _lineGraphs.Add(lineGraph);
                _lineModels.Add(lineGraph);
                
                var LineSeries = new FastLineSeries()
                {
                    StrokeThickness = 2
                };

                // The brush is rebuilt from R, G and B only, so the line is always fully opaque
                // whatever alpha the colour had.
                var colorBrush = new SolidColorBrush(Color.FromRgb(lineGraph.Color.R, lineGraph.Color.G, lineGraph.Color.B));
                LineSeries.Interior = colorBrush;
                LineSeries.Name = lineGraph.Parameter.Key;
                lineGraph.FastLineSeries = LineSeries;

                var ScatterBitLine = new FastScatterBitmapSeries()
                {
                    Interior = colorBrush,
                    ScatterHeight = 4,
                    ScatterWidth = 3
                };

                lineGraph.FastScatterBitmapSeries = ScatterBitLine;

                // Axis rules are applied in order and a later match overrides an earlier one. Any
                // key containing "fuel" or "gas" is moved to the temperature axis at the end,
                // except "gastank_level", which stays on the volt axis. A key matching no rule
                // keeps the series' default Y axis.
                if (lineGraph.Parameter.Key == "rpm")
                {
                    // The axis text takes the colour of the last series assigned to it.
                    _sfRpmAxis.Foreground = LineSeries.Interior;
                    LineSeries.YAxis = _sfRpmAxis;
                    ScatterBitLine.YAxis = _sfRpmAxis;
                }

                if (lineGraph.Parameter.Key == "lambda")
                {
                    _sfLambdaAxis.Foreground = LineSeries.Interior;
                    LineSeries.YAxis = _sfLambdaAxis;
                    ScatterBitLine.YAxis = _sfLambdaAxis;
                }

                if (lineGraph.Parameter.Key.Contains("press"))
                {
                    _sfPressureAxis.Foreground = LineSeries.Interior;
                    LineSeries.YAxis = _sfPressureAxis;
                    ScatterBitLine.YAxis = _sfPressureAxis;
                }

                if (lineGraph.Parameter.Key == "volt" || lineGraph.Parameter.Key == "gastank_level")
                {
                    _sfVoltAxis.Foreground = LineSeries.Interior;
                    LineSeries.YAxis = _sfVoltAxis;
                    ScatterBitLine.YAxis = _sfVoltAxis;
                }

                if (lineGraph.Parameter.Key.Contains("temp"))
                {
                    _sfTempAxis.Foreground = LineSeries.Interior;
                    LineSeries.YAxis = _sfTempAxis;
                    ScatterBitLine.YAxis = _sfTempAxis;
                }

                if (lineGraph.Parameter.Key.Contains("fuel") || lineGraph.Parameter.Key.Contains("gas"))
                {
                    if (lineGraph.Parameter.Key != "gastank_level")
                    {
                        LineSeries.YAxis = _sfTempAxis;
                        ScatterBitLine.YAxis = _sfTempAxis;
                    }
                }

                // Only injector lines start collapsed when hidden; other parameters rely on
                // IsEnabled through UpdateParameters. The scatter series is never collapsed here.
                if (sensor is GasInjectorViewModel)
                {
                    if (!sensor.IsVisible)
                    {
                        lineGraph.FastLineSeries.IsSeriesVisible = false;
                    }
                }
                else if (sensor is FuelInjectorViewModel)
                {
                    if (!sensor.IsVisible)
                    {
                        lineGraph.FastLineSeries.IsSeriesVisible = false;
                    }
                }
            }

            // _lineGraphs is replaced with a new collection sorted by SortId, while _lineModels
            // keeps the order in which items were added.
            var lineGraphsClones = _lineGraphs.ToList();
            lineGraphsClones.Sort((s1, s2) => s1.SortId.CompareTo(s2.SortId));
            _lineGraphs = new ObservableCollection<LineGraphViewModel>(lineGraphsClones);
            OnPropertyChanged(() => LineGraphs);
        }

        /// <summary>
        /// Clear view
        /// </summary>
        public void ClearView(bool reset = false)
        {
            // Both collections are cleared because _lineGraphs is a sorted copy and may hold a
            // different instance than _lineModels.
            foreach (var lineGraphViewModel in _lineModels)
            {
                lineGraphViewModel.Clear();
                lineGraphViewModel.Value = 0;
            }

            foreach (var lineGraphViewModel in _lineGraphs)
            {
                lineGraphViewModel.Clear();
                lineGraphViewModel.Value = 0;
            }

            GC.Collect();
            OnDataChanged(reset);

            OnPropertyChanged(() => this.IsEnabledMoveToRightButton);
        }

        private void LoadView([NotNull] DiagnosticLog model)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }
            try
            {
                ClearView(true);

                // Each IsEnabled flag is saved by position, and every series is turned on while
                // the data is added. The flags are restored by the same index afterwards, so
                // LineGraphs must not be reordered in between.
                var visibilityProperties = new List<bool>();
                LineGraphs.ForEach(x =>
                {
                    visibilityProperties.Add(x.IsEnabled);
                });

                LineGraphs.ForEach(x =>
                {
                    x.IsEnabled = true;
                });

                // The column names come from the Comment header, split on ';' with empty entries
                // dropped. The first name is the time column, and each later name must match a
                // parameter Key for that series to be plotted.
                var columns = model.Comment.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                if (columns.Length == 0)
                {
                    throw new Exception("Invalid diagnostic log");
                }

                var dataCollection = new DataTable();
                foreach (var column in columns)
                {
                    dataCollection.Columns.Add(new DataColumn(column, typeof(decimal)));
                }

                foreach (var p in model.Data)
                {
                    // Values are parsed with the invariant culture, so '.' is always the decimal
                    // separator whatever the machine locale is. A value that is empty or not a
                    // number throws here, and the whole load fails.
                    var points = p.Data.Split(new[] { ';' }).Select(x => decimal.Parse(x, CultureInfo.InvariantCulture)).ToArray();
                    var row = dataCollection.NewRow();
                    // Column 0 holds p.Index and value i goes into column i + 1. A row with more
                    // values than the header has columns will throw.
                    row[0] = p.Index;
                    for (int i = 0; i < points.Length; i++)
                    {
                        row[i + 1] = points[i];
                    }

                    dataCollection.Rows.Add(row);
                }

                foreach (var widget in LineGraphs)
                {
                    var columnName = widget.Parameter.Key;
                    // Series whose Key is missing from the file stay empty, and columns with no
                    // matching series are ignored.
                    if (dataCollection.Columns.Contains(columnName))
                    {
                        foreach (DataRow row in dataCollection.Rows)
                        {
                            decimal value = (decimal)row[columnName];
                            decimal time = (decimal)row[0];

                            widget.AddValue((double)value, (double)time);
                        }
                    }
                }
                OnDataChanged(true);

                for (int i = 0; i < LineGraphs.Count; i++)
                {
                    LineGraphs[i].IsEnabled = visibilityProperties[i];
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a bad header or a bad number, is wrapped so that the
                // import catch sees a single exception type.
                throw new Exception("Unable to load view data", ex);
            }
        }

        private void DataReceived(IEnumerable<ParameterViewModel> sensorViewModels)
        {
            try
            {
                // The lock serialises DataReceived calls, so two points cannot be appended to
                // _bufferLog at the same time.
                lock (_lockObject)
                {
                    // Each point's time is the number of seconds since the log's Timestamp. For
                    // example, a reading taken 2.5 s after the log was created is stored with time
                    // 2.5.
                    var timeSpent = DateTime.Now - _bufferLog.Timestamp;

                    foreach (var sensorViewModel in sensorViewModels)
                    {
                        _lineGraphs.FirstOrDefault(x => x.Parameter.Id == sensorViewModel.Id)?.AddValue((double)sensorViewModel.Value, timeSpent.TotalSeconds);
                    }

                    // Values are written in _lineGraphs order, the same order used for the Comment
                    // header at start. Changing the order of either one shifts every CSV column
                    // against its header.
                    _bufferLog.AddPoint(_lineGraphs.Select(x => (decimal)x.Value), timeSpent.TotalSeconds);
                    OnDataChanged(false);
                }
            }
            catch (Exception ex)
            {
                LogService.WriteErrorLog(ex);
            }
        }

        public override void ReleaseResources()
        {
            // This unsubscribes the connection-state handler added in InitializeCommandExecute.
            _eventAggregator.GetEvent<EcuConnectionStateEvent>().Unsubscribe(EcuConnectionStateChanged);
            base.ReleaseResources();
        }

        /// <summary>
        /// Check the diagnostic connection
        /// </summary>
        private void EcuConnectionStateChanged(object payload)
        {
            if (payload is EcuConnectionStateArgs)
            {
                var connectionStateArgs = payload as EcuConnectionStateArgs;
                // Only a connection that exists and is not Open stops the recording. A null
                // connection just refreshes CanRunOsc.
                if (connectionStateArgs.Connection != null && connectionStateArgs.Connection.State != System.Data.ConnectionState.Open)
                {
                    if (this.StopCommand.CanExecute(null))
                    {
                        StopCommand.Execute(null);
                    }
                }
            }
            OnPropertyChanged(() => this.CanRunOsc);
        }

        /// <summary>
        /// Export command
        /// </summary>
        public ICommand ExportCommand { get; private set; }

        private bool ExportCommandCanExecute(object arg)
        {
            // Export needs a log from a recording or an import, and it is refused while recording
            // is running.
            return !this.IsBusy && !IsStarted && _bufferLog != null;
        }

        private async void ExportCommandExecute(object obj)
        {
            ProgressDialogController progress = null;
            try
            {
                var fileName = _driverProfileService.DriverProfile.GetFilename(true);
                var sfd = new SaveFileDialog()
                {
                    Filter = "CSV file (*.csv) | *.csv",
                    FileName = $"{fileName}.csv"
                };

                // Cancelling the dialog returns before IsBusy is set; the finally block still runs
                // and sets IsBusy to false.
                if (!sfd.ShowDialog().Value)
                {
                    return;
                }

                IsBusy = true;

                progress = await NotificationService.ShowProgress(Strings.ExportingData, Strings.Export);

                _bufferLog.Save(sfd.FileName);
            }
            catch (Exception ex)
            {
                LogService.WriteErrorLog(ex);
                if (progress != null)
                {
                    progress.SetMessage(Strings.UnableToSaveLog);
                    progress.SetTitle(Strings.Oscillograph);
                }

                // Holds the error text on screen for 3 s before the finally block closes the
                // dialog.
                await Task.Delay(3000);
            }
            finally
            {
                if (progress != null)
                {
                    NotificationService.CloseProgress(progress);
                }
                IsBusy = false;
            }
        }

        /// <summary>
        /// Import command
        /// </summary>
        public ICommand ImportCommand { get; private set; }

        private bool ImportCommandCanExecute(object arg)
        {
            return !IsBusy && !IsStarted;
        }

        private async void ImportCommandExecute(object obj)
        {
            ProgressDialogController progress = null;
            try
            {
                var ofd = new OpenFileDialog()
                {
                    Filter = "CSV file (*.csv) | *.csv"
                };

                if (!ofd.ShowDialog().Value)
                {
                    return;
                }

                IsBusy = true;

                progress = await NotificationService.ShowProgress(Strings.ImportingData, Strings.Import);
                DiagnosticLog tempLog = new DiagnosticLog();
                tempLog.Load(ofd.FileName);
                // IsLoadedPoints is true only while the loaded points are being added to the
                // chart. It is not reset if LoadView throws.
                IsLoadedPoints = true;

                // LoadView changes the chart series, so it runs on the UI thread. _bufferLog is
                // replaced only after the load succeeds, which means a failed import keeps the
                // previous log available for export.
                Application.Current.Dispatcher.Invoke((Action)delegate
                {
                    LoadView(tempLog);
                    OnPropertyChanged(() => IsEnabledMoveToRightButton);
                });
                IsLoadedPoints = false;

                _bufferLog = tempLog;
            }
            catch (Exception ex)
            {
                LogService.WriteErrorLog(ex);
                if (progress != null)
                {
                    progress.SetMessage(Strings.UnableToImportLog);
                    progress.SetTitle(Strings.Oscillograph);
                }

                // Holds the error text on screen for 3 s before the finally block closes the
                // dialog.
                await Task.Delay(3000);
            }
            finally
            {
                if (progress != null)
                {
                    NotificationService.CloseProgress(progress);
                }
                IsBusy = false;
            }
        }

        /// <summary>
        /// Initialization command
        /// </summary>
        public ICommand InitializeCommand { get; private set; }

        private bool InitializeCommandCanExecute(object arg)
        {
            return !IsBusy;
        }

        private void InitializeCommandExecute(object obj)
        {
            try
            {
                // The second argument keeps the subscription callback running on the UI thread.
                _eventAggregator.GetEvent<EcuConnectionStateEvent>().Subscribe(EcuConnectionStateChanged, true);

                try
                {
                    var ecuParameterService = ServiceLocator.Current.GetInstance<IEcuParameterService>();
                    var lambdaIdParameter = ecuParameterService["lambda_type"];
                    if (lambdaIdParameter != null)
                    {
                        var ecuControlService = ServiceLocator.Current.GetInstance<IEcuControlService>();
                        if (ecuControlService.CanQuery)
                        {
                            // The lambda_type value is requested only while the ECU can be
                            // queried. Otherwise the value already held by the parameter is used
                            // to pick the lambda type.
                            ecuControlService.GetParameters(10, new List<IEcuParameter> { lambdaIdParameter }, new byte[0]);
                        }
                        var lambdaDataType = ParameterTypeService.LambdaTypes.FirstOrDefault(x => x.Id == lambdaIdParameter.Value);
                        if (lambdaDataType != null)
                        {
                            Application.Current.Dispatcher.Invoke((Action)delegate
                            {
                                // The lambda axis maximum is OscValue times 10, with ten equal
                                // steps. For example, an OscValue of 0.2 gives a maximum of 2 and
                                // an interval of 0.2.
                                _sfLambdaAxis.Maximum = lambdaDataType.OscValue * 10;
                                _sfLambdaAxis.Interval = _sfLambdaAxis.Maximum / 10;
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogService.WriteErrorLog(ex);
                }
            }
            catch (Exception ex)
            {
                LogService.WriteErrorLog(ex);
            }
        }


        /// <summary>
        /// Clear command
        /// </summary>
        public ICommand ClearCommand { get; private set; }

        private bool ClearCommandCanExecute(object obj)
        {
            return !IsBusy && !IsStarted;
        }

        private void ClearCommandExecute(object obj)
        {
            try
            {
                ClearView(true);
            }
            catch (Exception ex)
            {
                LogService.WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Stop command
        /// </summary>
        public ICommand StopCommand { get; }

        private bool StopCommandCanExecute(object obj)
        {
            return !IsBusy && IsStarted;
        }

        private void StopCommandExecute(object obj)
        {
            try
            {
                // DataReceived is unsubscribed first so that no point arrives after IsStarted is
                // cleared. The series are stopped and zeroed even if this step throws.
                _eventAggregator.GetEvent<DiagnosticPointEvent>().Unsubscribe(DataReceived);

                IsStarted = false;
            }
            catch (Exception ex)
            {
                LogService.WriteErrorLog(ex);
            }
            LineGraphs.ForEach(x => { x.IsStarted = false; });
            LineGraphs.ForEach(x => { x.Value = 0; });
        }

        /// <summary>
        /// Start command
        /// </summary>
        public ICommand StartCommand { get; private set; }

        private bool StartCommandCanExecute(object obj)
        {
            return !IsBusy && !IsStarted;
        }

        private void StartCommandExecute(object obj)
        {
            try
            {
                // Clearing first means a new recording never shows points from the previous
                // session.
                ClearView(true);
                LineModels.ForEach(x => { x.IsStarted = true; });
                // The header lists "timestamp" first and then every key in _lineGraphs order;
                // LoadView relies on this, because it puts the point index in column 0 and the
                // values from column 1 onward.
                _bufferLog = new DiagnosticLog()
                {
                    Comment = "timestamp;" + string.Join(";", _lineGraphs.Select(x => x.Parameter.Key))
                };
                // The log is created before subscribing, because DataReceived reads
                // _bufferLog.Timestamp as soon as the first point arrives.
                _eventAggregator.GetEvent<DiagnosticPointEvent>().Subscribe(DataReceived, true);
                IsStarted = true;
            }
            catch (Exception ex)
            {
                LogService.WriteErrorLog(ex);
                NotificationService.ShowMessage(Strings.UnableStartLog);
            }
        }

        protected override void OnDiagnosticElapsed()
        {
        }
    }
}
