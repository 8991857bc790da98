/*
 * Runs an auto calibration through AutoCalibrationService for one installation step, showing its
 * progress, status and short-lived messages, and marking diagnostic gauges as errored or
 * highlighted by the outcome. Progress reaches the view model four ways: the service's
 * ProgressChanged and CalibrationCompleted events, the OnDiagnosticElapsed poll, and a status
 * query on reconnect, and each of them goes through OnProgressReceived. When a finished
 * calibration is reported and the ECU can be queried, the calibration result and the Idlestart and
 * Sensors command parameters are written into the driver profile. IsBusy gates the Start, Stop and
 * results commands; it is set by a start and cleared by completion, stop, disconnect or a failed
 * start.
 */
using Aura.Comm.Models.Calibration;
using Aura.Core.Common;
using Aura.Core.Extensions;
using Aura.Core.MVVM;
using Aura.Installation.Models;
using Aura.Installation.Resources;
using Aura.Installation.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Effects;
using Microsoft;
using Aura.Comm.ViewModels;
using Aura.Core.Models;
using Aura.Diagnostic;
using CommonServiceLocator;

namespace Aura.Installation.ViewModels.Steps
{
    public class AutoCalibrationStepViewModel : StepViewModel
    {
        /// <summary>
        /// Built over DiagnosticViewModels; its View is exposed as GaugeSensors and filtered down
        /// to ClassicGaugeViewModel items.
        /// </summary>
        private readonly CollectionViewSource _gaugeSensorsCollectionViewSource;

        /// <summary>
        /// Starts at 100, and Clear puts it back to 100; during a run it takes the StepCount
        /// reported by the service.
        /// </summary>
        private int _progressMax = 100;
        /// <summary>
        /// Read by the "injectorcheck" parameter through the ValueFunction set in OnInitialize;
        /// zero means no check result, and InjectorsCheckState then returns null.
        /// </summary>
        private decimal _injectorsCheckValue;
        private int _progressValue;
        private readonly AutoCalibrationService _autoCalibrationService;
        private string _statusText;
        /// <summary>
        /// Comes from the ECU when it can be queried and from the driver profile otherwise; it
        /// supplies the jet coefficient limits used for the injector check.
        /// </summary>
        private GasInjector _injector;
        private CalibrationMethod _calibrationMethod;
        private string _temporaryText;
        private CalibrationCurve _calibrationCurve;
        private bool _isErrorMode;
        private bool _isHighlighted;
        private bool _isEnabledEngineLoadStop;
        private bool _engineLoadStop;
        /// <summary>
        /// True once DelayedClear has scheduled a clear of TemporaryText; the scheduled task sets
        /// it back to false after clearing.
        /// </summary>
        public bool cancelTempText = false;
        /// <summary>
        /// The most recent delayed-clear task; tokenSource supplies its token and is replaced when
        /// a new clear is requested while this task is still running.
        /// </summary>
        private Task RunningTask;
        private CancellationTokenSource tokenSource = new CancellationTokenSource();

        public AutoCalibrationStepViewModel()
        {
            try
            {
                // Runs before the view source is built, so a failure here or in the view setup is
                // rethrown wrapped in a step-specific message.
                SetDiagnosticFilter("presscol", "diffpress", "volt", "tempgas","tempvap", "lambda", "fuelavg","gasavg");

                _gaugeSensorsCollectionViewSource = new CollectionViewSource { Source = DiagnosticViewModels };
                GaugeSensors.Filter = x => x is ClassicGaugeViewModel;
            }
            catch (Exception ex)
            {
                throw new Exception("Invalid auto calibration paramaters", ex);
            }
           
            _autoCalibrationService = new AutoCalibrationService();
            CalibrationMethods = _autoCalibrationService.CalibrationMethods;
            // Preselects the first method, or null when the service offers none, which keeps
            // StartCommand disabled.
            CalibrationMethod = _autoCalibrationService.CalibrationMethods.FirstOrDefault();
            // Two curve choices: Default with id 1 and Current with id 0. The id is cast to byte
            // and passed to StartCalibration, and Default is preselected.
            CalibrationCurves = new[]{
                    new CalibrationCurve(){ id = 1, title = Aura.Installation.Resources.Strings.Default},
                    new CalibrationCurve(){ id = 0, title = Aura.Installation.Resources.Strings.Current} 
                };
            CalibrationCurve = CalibrationCurves.FirstOrDefault();
            CalibrationResultsCommand = new DelegateCommand(CalibrationResultsCommandExecute, CalibrationResultsCommandCanExecute);
            StartCommand = new AsyncCommand(StartCommandExecute, StartCommandCanExecute);
            StopCommand = new AsyncCommand(StopCommandExecute, StopCommandCanExecute);

            // Both events feed OnProgressReceived; the completion handler also applies the results
            // or the error marks.
            _autoCalibrationService.CalibrationCompleted += AutoCalibrationServiceOnCalibrationCompleted;

            _autoCalibrationService.ProgressChanged += _autoCalibrationService_ProgressChanged;
        }

        /// <summary>
        /// Schedules TemporaryText to be cleared after the given delay on a pool thread; for
        /// example, 3000 sleeps three seconds and then sets it to null. If an earlier clear is
        /// still pending and unfinished, the token source is swapped first so the new task gets a
        /// fresh token. A zero or negative delay schedules nothing, and the text stays until Clear,
        /// completion or another message replaces it.
        /// </summary>
        private void DelayedClear(int milliseconds)
        {
            if (cancelTempText)
            {
                if (RunningTask != null && !RunningTask.IsCompleted)
                {
                    tokenSource.Dispose();
                    tokenSource = new CancellationTokenSource();
                }
                cancelTempText = false;
            }
            if (milliseconds > 0)
            {
                RunningTask = Task.Factory.StartNew(() =>
                {
                    Thread.Sleep(milliseconds);
                    TemporaryText = null;
                    cancelTempText = false;
                }, tokenSource.Token);
                cancelTempText = true;
            }
        }

        /// <summary>
        /// Resets the display to 0 of 100 with no texts and no check value, and drops the error and
        /// highlight flags on the step and on every diagnostic view model; a start and a disconnect
        /// both call it.
        /// </summary>
        private void Clear()
        {
            ProgressMax = 100;
            ProgressValue = 0;
            InjectorsCheckValue =  0;
            StatusText = TemporaryText = null;
            IsErrorMode = false;
            IsHighlighted = false;
            DiagnosticViewModels.ForEach(x => x.HasError = false);
            DiagnosticViewModels.ForEach(x => x.IsHighlighted = false);
        }

        /// <summary>
        /// Copies the service's step numbers straight into the progress bar, so step 3 of 12 shows
        /// as 3/12. The status text is a resource key that is translated here, and an empty key
        /// clears the status. An empty temporary text returns early, which leaves any earlier
        /// temporary message and its pending clear untouched.
        /// </summary>
        private void OnProgressReceived(AutoCalibrationProgressEventArgs progress)
        {
            if (progress == null) throw new ArgumentNullException("progress");

            ProgressMax = progress.StepCount;
            ProgressValue = progress.CurrentStep;
            StatusText = !String.IsNullOrEmpty(progress.StatusText) ? TranslationResource.GetValue(progress.StatusText) : null;

            if (string.IsNullOrEmpty(progress.TemporaryText)) return;
            TemporaryText = TranslationResource.GetValue(progress.TemporaryText);
            DelayedClear(progress.TemporaryTextTime);
        }

        /// <summary>
        /// Reports the final progress, then either applies the results and highlights every gauge
        /// on success, or switches to error mode and flags gauges on failure. The finally block
        /// runs in every case and clears the temporary text and IsBusy, so the commands become
        /// available again even if reading the results throws.
        /// </summary>
        private void AutoCalibrationServiceOnCalibrationCompleted(object sender, AutoCalibrationProgressEventArgs autoCalibrationProgress)
        {
            try
            {
                OnProgressReceived(autoCalibrationProgress);

                if (autoCalibrationProgress.IsFinished)
                {
                    if (EcuControlService.CanQuery)
                    {
                        // The result is read through a new AutoCalibrationService instance rather
                        // than the _autoCalibrationService field.
                        var autoCalibrationResult = (new AutoCalibrationService()).GetCalibrationResult();
                        DriverProfileService.UpdateProfileParameters(autoCalibrationResult);

                        var idleCalibrationResult = EcuParameterService
                            .GetCommandParameters(EcuCommand.Idlestart)
                            .ToList();
                        // Each command's parameter list is passed to GetParameters with the
                        // command's byte code before it is written to the profile; the Sensors
                        // block below follows the same order.
                        GetParameters((byte)EcuCommand.Idlestart, idleCalibrationResult);
                        DriverProfileService.UpdateProfileParameters(idleCalibrationResult);

                        var mapSensorResults = EcuParameterService
                            .GetCommandParameters(EcuCommand.Sensors)
                            .ToList();
                        GetParameters((byte)EcuCommand.Sensors, mapSensorResults);
                        DriverProfileService.UpdateProfileParameters(mapSensorResults);
                    }

                    DiagnosticViewModels.ForEach(x => x.HasError = false);
                    DiagnosticViewModels.ForEach(x => x.IsHighlighted = true);
                    IsHighlighted = true;
                }
                else
                {
                    IsErrorMode = true;
                    // When the service names failing parameter keys, every gauge is unflagged
                    // first and then only those whose Key is in the list are flagged; with a null
                    // or empty list every gauge is flagged.
                    if (autoCalibrationProgress.ParameterError != null && autoCalibrationProgress.ParameterError.Any())
                    {
                        DiagnosticViewModels.ForEach(x => x.HasError = false);
                        foreach (var parameterViewModel in DiagnosticViewModels.Where(x => autoCalibrationProgress.ParameterError.Contains(x.Key)))
                        {
                            parameterViewModel.HasError = true;
                        }
                    }
                    else
                    {
                        DiagnosticViewModels.ForEach(x => x.HasError = true);
                    }
                }

            }
            catch (Exception ex)
            {
                LogService.WriteErrorLog(ex);
                NotificationService.ShowMessage(Strings.UnableGetCalibrationResult);
            }
            finally
            {
                TemporaryText = null;
                IsBusy = false;

                // Runs InvalidateRequerySuggested through the application dispatcher so WPF
                // re-checks CanExecute on the Start, Stop and results commands now that IsBusy is
                // false.
                Application.Current.Dispatcher.Invoke(CommandManager.InvalidateRequerySuggested);
            }
        }

        private void _autoCalibrationService_ProgressChanged(object sender, AutoCalibrationProgressEventArgs value)
        {
            OnProgressReceived(value);
        }

        /// <summary>
        /// Leaving the step removes error and highlight marks from the diagnostic view models so
        /// they don't carry over.
        /// </summary>
        protected override void OnDeinitialize()
        {
            base.OnDeinitialize();
            DiagnosticViewModels.ForEach(x => x.HasError = false);
            DiagnosticViewModels.ForEach(x => x.IsHighlighted = false);
        }
       
        /// <summary>
        /// If both the injector model and the "injectorcheck" parameter exist, the parameter's
        /// value function is bound only when it has none, and its range is set from the jet
        /// coefficients divided by 1000; for example, a JetCoefficientMax of 1200 gives a Maximum
        /// of 1.2.
        /// </summary>
        protected override void OnInitialize()
        {
            _injector = EcuControlService.CanQuery
                ? EcuControlService.GetInjectorModel()
                : DriverProfileService.GetInjectorModel();

            var fakeViewModel = DiagnosticViewModels.Find("injectorcheck") as FakeParameterViewModel;
            if (_injector != null && fakeViewModel != null)
            {
                if (fakeViewModel.ValueFunction == null)
                {
                    fakeViewModel.ValueFunction = () => InjectorsCheckValue;
                }
                fakeViewModel.Model.Maximum = (decimal)_injector.JetCoefficientMax / 1000;
                fakeViewModel.Model.Minimum = (decimal)_injector.JetCoefficientMin / 1000;
            }

            SetEngineLoadCheckBox();
        }

        /// <summary>
        /// The engine-load stop option is enabled only when a connection exists and its
        /// FunctionVersion is above 2; with no connection it is disabled.
        /// </summary>
        private void SetEngineLoadCheckBox()
        {
            if (EcuControlService.Connection != null && EcuControlService.Connection.FunctionVersion > 2)
            {
                IsEnabledEngineLoadStop = true;
            }
            else
            {
                IsEnabledEngineLoadStop = false;
               
            }
        }

        /// <summary>
        /// Copies the service's started flag into the static IsCalibrating and, while a run is
        /// active on a queryable ECU, pulls the status and passes it through OnProgressReceived.
        /// Exceptions are only logged, not rethrown.
        /// </summary>
        protected override void OnDiagnosticElapsed()
        {
            try
            {
                if (_autoCalibrationService != null)
                {
                    IsCalibrating = _autoCalibrationService.IsCalibrationStarted;
                    if (EcuControlService.CanQuery && _autoCalibrationService.IsCalibrationStarted)
                    {
                        var autoCalibrationProgress = _autoCalibrationService.GetCalibrationStatus();
                        if (autoCalibrationProgress != null)
                        {
                            OnProgressReceived(autoCalibrationProgress);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Resets the display and marks the calibration as not started, which lets Start and the
        /// results command become executable again.
        /// </summary>
        protected override void OnDisconnected()
        {
            base.OnDisconnected();
            Clear();
            _autoCalibrationService.IsCalibrationStarted = false;
            IsBusy = false;

        }

        /// <summary>
        /// CanBeEnabledEngineLoadStop depends on the connection, so it is re-announced. If the
        /// service still reports a running calibration, IsBusy is restored, keeping Start disabled
        /// and Stop available, and the fetched progress is shown.
        /// </summary>
        protected override void OnConnected()
        {
            base.OnConnected();
            OnPropertyChanged(() => CanBeEnabledEngineLoadStop);
            if (EcuControlService.CanQuery)
            {
                var autoCalibrationProgress = _autoCalibrationService.GetCalibrationStatus(true);

                if (autoCalibrationProgress != null)
                {
                    if(_autoCalibrationService.IsCalibrationStarted) IsBusy = true;
                    OnProgressReceived(autoCalibrationProgress);
                }
            }
        }

        public IEnumerable<CalibrationCurve> CalibrationCurves { get; }

        public IEnumerable<CalibrationMethod> CalibrationMethods { get; private set; }

        public string TemporaryText
        {
            get { return _temporaryText; }
            set
            {
                _temporaryText = value;
                OnPropertyChanged(() => TemporaryText);
            }
        }

        public CalibrationCurve CalibrationCurve
        {
            get { return _calibrationCurve; }
            set
            {
                _calibrationCurve = value;
                OnPropertyChanged(() => CalibrationCurve);
            }
        }

        public CalibrationMethod CalibrationMethod
        {
            get { return _calibrationMethod; }
            set
            {
                _calibrationMethod = value;
                OnPropertyChanged(() => CalibrationMethod);
            }
        }

        public string StatusText
        {
            get { return _statusText; }
            private set
            {
                _statusText = value;
                OnPropertyChanged(() => StatusText);
            }
        }

        public ICollectionView GaugeSensors
        {
            get { return _gaugeSensorsCollectionViewSource.View; }
        }

        public int ProgressMax
        {
            get { return _progressMax; }
            set
            {
                _progressMax = value;
                OnPropertyChanged(() => ProgressMax);
            }
        }

        public int ProgressValue
        {
            get { return _progressValue; }
            set
            {
                _progressValue = value;
                OnPropertyChanged(() => ProgressValue);
            }
        }

        /// <summary>
        /// Compares the check value with the injector's jet coefficient limits divided by 1000.
        /// With Min 800 and Max 1200, the range is 0.8 to 1.2: a value of 1.3 gives
        /// "text.toosmall", 0.7 gives "text.toobig", and 1.0 gives "text.normal". No injector or a
        /// zero value gives null.
        /// </summary>
        public string InjectorsCheckState
        {
            get
            {
                if (_injector == null || InjectorsCheckValue == 0)
                {
                    return null;
                }
                if (InjectorsCheckValue > (decimal) _injector.JetCoefficientMax/1000)
                {
                    return TranslationResource.GetValue("text.toosmall");
                }
                if (InjectorsCheckValue < (decimal) _injector.JetCoefficientMin/1000)
                {
                    return TranslationResource.GetValue("text.toobig");
                }
                return TranslationResource.GetValue("text.normal");
            }
        }

        /// <summary>
        /// The setter also raises InjectorsCheckState, because that property is derived from this
        /// value.
        /// </summary>
        public decimal InjectorsCheckValue
        {
            get { return _injectorsCheckValue; }
            set
            {
                _injectorsCheckValue = value;
                OnPropertyChanged(() => InjectorsCheckValue);
                OnPropertyChanged(() => InjectorsCheckState);
            }
        }

        /// <summary>
        /// Static, so every instance shares it; OnDiagnosticElapsed is where it is updated.
        /// </summary>
        public static bool IsCalibrating { get; private set; }

        public bool IsHighlighted
        {
            get { return _isHighlighted; }
            set
            {
                _isHighlighted = value;
                OnPropertyChanged(() => IsHighlighted);
            }
        }

        public bool IsErrorMode
        {
            get { return _isErrorMode; }
            set
            {
                _isErrorMode = value;
                OnPropertyChanged(() => IsErrorMode);
            }
        }

        /// <summary>
        /// Returns true whenever the ECU cannot be queried; when it can, it requires
        /// FunctionVersion above 2. This differs from SetEngineLoadCheckBox, which disables the
        /// option when there is no connection.
        /// </summary>
        public bool CanBeEnabledEngineLoadStop
        {
            get
            {
                if (EcuControlService.CanQuery)
                {
                    if (EcuControlService.Connection != null && EcuControlService.Connection.FunctionVersion > 2)
                    {
                        return true;
                    }
                    return false;
                }
                return true;
            }
        }

        public bool IsEnabledEngineLoadStop
        {
            get { return _isEnabledEngineLoadStop; }
            set
            {
                _isEnabledEngineLoadStop = value;
                OnPropertyChanged(() => IsEnabledEngineLoadStop);
            }
        }

        public bool EngineLoadStop
        {
            get { return _engineLoadStop; }
            set
            {
                _engineLoadStop = value;
                OnPropertyChanged(() => EngineLoadStop);
            }
        }

        public ICommand CalibrationResultsCommand { get; }

        public ICommand StopCommand { get; }

        public ICommand StartCommand { get; private set; }
        /// <summary>
        /// The results dialog is offered only when the step is idle and no calibration is running.
        /// </summary>
        private bool CalibrationResultsCommandCanExecute(object obj)
        {
            return !IsBusy && !_autoCalibrationService.IsCalibrationStarted;
        }

        /// <summary>
        /// Shows the overlay, then opens the modal results view, and hides the overlay after
        /// ShowDialog returns.
        /// </summary>
        private void CalibrationResultsCommandExecute(object obj)
        {
            try
            {
                AppView.ShowOverlay();
                ServiceLocator.Current.GetInstance<CalibrationResultsView>().ShowDialog();
                AppView.HideOverlay();
            }
            catch (Exception ex)
            {
                LogService.WriteErrorLog(ex);
                NotificationService.ShowMessage(ex.Message, Strings.AutoCalibrationStep);
            }
        }
        /// <summary>
        /// Stop is offered only while busy, with a calibration running that the service is not
        /// already stopping.
        /// </summary>
        private bool StopCommandCanExecute(object arg)
        {
            return IsBusy && _autoCalibrationService.IsCalibrationStarted && !_autoCalibrationService.IsStopping;
        }

        /// <summary>
        /// IsBusy is cleared in finally even when StopCalibration throws, so the UI is not left
        /// locked.
        /// </summary>
        private void StopCommandExecute(object obj)
        {
            try
            {
                _autoCalibrationService.StopCalibration();
            }
            catch (Exception ex)
            {
                LogService.WriteErrorLog(ex);
                NotificationService.ShowMessage(ex.Message, Strings.AutoCalibrationStep);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Start needs an idle step, no running calibration, a queryable ECU, and both a method and
        /// a curve selected.
        /// </summary>
        private bool StartCommandCanExecute(object arg)
        {
            return !IsBusy && !_autoCalibrationService.IsCalibrationStarted
                && EcuControlService.CanQuery && CalibrationMethod != null && CalibrationCurve != null;
        }

        /// <summary>
        /// Sets IsBusy and clears the display before anything else. If adaptation is running, the
        /// user must confirm stopping it: No clears IsBusy and returns, and Yes stops adaptation
        /// and then starts. After a successful start IsBusy stays true until completion, Stop or a
        /// disconnect clears it.
        /// </summary>
        private void StartCommandExecute(object obj)
        {
            try
            {
                IsBusy = true;
                Clear();
                if (AppView.Instance.IsAdaptationStarted)
                {
                    if (MessageBox.Show(Strings.AskDisableAdaptation, Strings.AdaptationInProgress, MessageBoxButton.YesNo, MessageBoxImage.Warning,
                       MessageBoxResult.No, MessageBoxOptions.ServiceNotification) == MessageBoxResult.Yes)
                    {
                        try
                        {
                            EcuControlService.StopAdaptation();
                            AppView.Instance.IsAdaptationStarted = false;
                            StartCalibration();
                        }
                        catch
                        {
                            MessageBox.Show(Strings.FailedToStopAdaptation, Strings.ErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                            IsBusy = false;
                        }
                        // A failed adaptation stop clears IsBusy before this path returns.
                        return;
                    }
                    else
                    {
                        IsBusy = false;
                        return;
                    }
                }
                StartCalibration();
            }
            catch (Exception ex)
            {
                LogService.WriteErrorLog(ex);
                NotificationService.ShowMessage(ex.Message, Strings.AutoCalibrationStep);
                IsBusy = false;
            }
        }

        /// <summary>
        /// Without engine-load stop support the third argument is null. Otherwise a tuple is passed
        /// whose first item is always true in this branch and whose second is EngineLoadStop as a
        /// byte: 1 for true and 0 for false.
        /// </summary>
        private void StartCalibration()
        {
            if (!IsEnabledEngineLoadStop)
                _autoCalibrationService.StartCalibration(CalibrationMethod, (byte)CalibrationCurve.id, null);
            else
                _autoCalibrationService.StartCalibration(CalibrationMethod, (byte)CalibrationCurve.id,
                    new Tuple<bool, byte>(IsEnabledEngineLoadStop, Convert.ToByte(EngineLoadStop)));
        }
    }
}
