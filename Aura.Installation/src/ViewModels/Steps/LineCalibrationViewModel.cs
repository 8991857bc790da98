using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows.Input;
using Aura.Comm.ViewModels;
using Aura.Core.Common;
using Aura.Core.Common.Interfaces;
using Aura.Core.Models;
using Aura.Core.MVVM;
using Aura.Installation.Models;
using Aura.Installation.Models.Correction;
using Aura.Installation.Resources;
using MahApps.Metro.Controls.Dialogs;

namespace Aura.Installation.ViewModels.Steps
{
    /// <summary>
    /// Line (or multiplier) calibration: the correction line of the unit (command 0x0C, point n is
    /// curve_xn / curve_yn) in LineDataSource, moved, tilted and rescaled there; the points the unit
    /// collected on petrol (0x0D) and on gas (0x0E) with the pairs taken at the same load; and the
    /// live operating point on petrol and on gas. The line is written through WriteParametersCommand.
    /// The class name is compared by StepViewModel.ShowMMSettingsCommandExecute.
    /// </summary>
    public class LineCalibrationViewModel : StepViewModel
    {
        private DataPoint _selectedPoint;
        private double _mapYaxisMaximum = 1.2;

        public LineCalibrationViewModel()
        {
            LineDataSource = new LineControlViewModel(this);
            FuelLineDataSource = new ThreadSafeObservableCollection<CollectedPointViewModel>();
            GasLineDataSource = new ThreadSafeObservableCollection<CollectedPointViewModel>();
            InstantPetrolPoint = new ThreadSafeObservableCollection<InstantPointViewModel> { new InstantPointViewModel() };
            InstantGasPoint = new ThreadSafeObservableCollection<InstantPointViewModel> { new InstantPointViewModel() };
            XMaximumValues = Enumerable.Range(10, 16).Select(x => (double)x).ToList();

            Model = EcuParameterService.GetCommandParameters(EcuCommand.MapCurve).ToList();
            var xs = Model.Where(x => x.Key.StartsWith("curve_x")).OrderBy(x => x.Index).ToList();
            var ys = Model.Where(x => x.Key.StartsWith("curve_y")).OrderBy(x => x.Index).ToList();
            for (var i = 0; i < Math.Min(xs.Count, ys.Count); i++)
            {
                LineDataSource.Add(xs[i], ys[i]);
            }

            PetrolPointsModel = EcuParameterService.GetCommandParameters(EcuCommand.PetrolPoints).ToList();
            GasPointsModel = EcuParameterService.GetCommandParameters(EcuCommand.PetrolPointsGas).ToList();

            SetDiagnosticFilter("injectorcontrol", "allparameters", "rpm", "fuelavg", "gasavg", "injectortiming",
                "presscol", "diffpress", "tempgas", "tempvap", "pressvap", "volt", "correction", "lambda");

            NotifyParameter = true;
            ResetLineCommand = new AsyncCommand(ResetLineCommandExecute, x => !IsBusy);
            MoveLineCommand = new DelegateCommand(MoveLineCommandExecute, x => !IsBusy);
            TiltLineCommand = new DelegateCommand(TiltLineCommandExecute, x => !IsBusy && SelectedPoint != null);
            MovePointCommand = new DelegateCommand(MovePointCommandExecute, x => !IsBusy && SelectedPoint != null);
            ClearFuelPointsCommand = new AsyncCommand(x => ClearPoints(true), x => !IsBusy && EcuControlService.CanQuery);
            ClearGasPointsCommand = new AsyncCommand(x => ClearPoints(false), x => !IsBusy && EcuControlService.CanQuery);
        }

        /// <summary>
        /// The petrol and gas points drawn as pairs (the time parameters of the n-th petrol and
        /// n-th gas point); LineCalibrationView drops them when fewer than six match.
        /// </summary>
        public static IEnumerable<KeyValuePair<IEcuParameter, IEcuParameter>> PairsToPaint { get; set; }

        public bool IsMultiplierMode { get; set; }

        public bool IsFullGroup { get; set; }

        public bool IsLoaded { get; set; }

        /// <summary>
        /// While false, point changes are not reported (LineControlViewModel rescaling all points
        /// reports once at the end).
        /// </summary>
        public bool NotifyParameter { get; set; }

        public LineControlViewModel LineDataSource { get; }

        public ThreadSafeObservableCollection<CollectedPointViewModel> FuelLineDataSource { get; }

        public ThreadSafeObservableCollection<CollectedPointViewModel> GasLineDataSource { get; }

        public ThreadSafeObservableCollection<InstantPointViewModel> InstantPetrolPoint { get; }

        public ThreadSafeObservableCollection<InstantPointViewModel> InstantGasPoint { get; }

        public List<IEcuParameter> PetrolPointsModel { get; }

        public List<IEcuParameter> GasPointsModel { get; }

        /// <summary>
        /// The chart point of the selected line point; the line control moves the same one.
        /// </summary>
        public DataPoint SelectedPoint
        {
            get { return _selectedPoint; }
            set
            {
                _selectedPoint = value;
                LineDataSource.SelectedPoint = value;
                OnPropertyChanged(() => SelectedPoint);
            }
        }

        /// <summary>
        /// The X range of the line: the last point sits on it.
        /// </summary>
        public double XAxisMaximum
        {
            get { return LineDataSource.XMaximum; }
        }

        public IList<double> XMaximumValues { get; }

        /// <summary>
        /// The top of the pressure axis of the collected points (BAR).
        /// </summary>
        public double MapYaxisMaximum
        {
            get { return _mapYaxisMaximum; }
            set
            {
                _mapYaxisMaximum = value;
                OnPropertyChanged(() => MapYaxisMaximum);
            }
        }

        public ICommand ResetLineCommand { get; }

        /// <summary>
        /// Shifts the whole line up (parameter 1) or down (-1) by one step.
        /// </summary>
        public ICommand MoveLineCommand { get; }

        /// <summary>
        /// Tilts the line after the selected point up (1) or down (-1) by one step.
        /// </summary>
        public ICommand TiltLineCommand { get; }

        /// <summary>
        /// Moves the selected point left (-1) or right (1) by one step.
        /// </summary>
        public ICommand MovePointCommand { get; }

        public ICommand ClearFuelPointsCommand { get; }

        public ICommand ClearGasPointsCommand { get; }

        /// <summary>
        /// 0.01 of the multiplier, 0.1 ms of the absolute line.
        /// </summary>
        private decimal Step
        {
            get { return IsMultiplierMode ? 0.01M : 0.1M; }
        }

        /// <summary>
        /// A point of the line changed: the change list gets one entry for the curve.
        /// </summary>
        public void NotifyParameterChanged()
        {
            if (NotifyParameter)
            {
                OnParameterChanged(IsMultiplierMode ? "title.multiplierline" : "title.linecalibration",
                    Strings.ChangedCurve, Strings.ExistingCurve, "title.calibrationstrategy");
            }
        }

        protected override void OnInitialize()
        {
            GetParameters((byte)EcuCommand.MapCurve, Model);
            LoadCollectedPoints();

            // The range is taken from the points as read, without rescaling them.
            LineDataSource.BeginEdit();
            LineDataSource.EndEdit();
            SelectedPoint = null;

            BeginEdit();
        }

        protected override void ParametersWritten()
        {
            LineDataSource.EndEdit();
        }

        protected override void ParametersCancelled()
        {
            // The values are back as they were; the range follows them.
            LineDataSource.BeginEdit();
            LineDataSource.EndEdit();
        }

        protected override void OnConnected()
        {
            base.OnConnected();
            OnInitialize();
        }

        protected override void OnDiagnosticElapsed()
        {
            try
            {
                var press = DiagnosticViewModels.Find("presscol");
                var fuel = DiagnosticViewModels.Find("fuelavg");
                var gas = DiagnosticViewModels.Find("gasavg");
                if (press == null)
                {
                    return;
                }

                if (fuel != null)
                {
                    InstantPetrolPoint[0].SetCurrentPoint((double)fuel.Value, (double)press.Value);
                }

                if (gas != null)
                {
                    InstantGasPoint[0].SetCurrentPoint((double)gas.Value, (double)press.Value);
                }
            }
            catch (Exception ex)
            {
                LogService.WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// The collected petrol and gas points (a time of 0 is an empty slot) and their pairs.
        /// </summary>
        private void LoadCollectedPoints()
        {
            GetParameters((byte)EcuCommand.PetrolPoints, PetrolPointsModel);
            GetParameters((byte)EcuCommand.PetrolPointsGas, GasPointsModel);

            var petrol = Points(PetrolPointsModel, "petrolpoint_time", "petrolpoint_press");
            var gas = Points(GasPointsModel, "gaspoint_time", "gaspoint_press");

            FuelLineDataSource.Clear();
            foreach (var point in petrol.Where(x => x.X > 0).OrderBy(x => x.X))
            {
                FuelLineDataSource.Add(point);
            }

            GasLineDataSource.Clear();
            foreach (var point in gas.Where(x => x.X > 0).OrderBy(x => x.X))
            {
                GasLineDataSource.Add(point);
            }

            PairsToPaint = petrol.Zip(gas, (p, g) => new KeyValuePair<IEcuParameter, IEcuParameter>(p.ModelX, g.ModelX))
                .Where(x => x.Key.Value > 0 && x.Value.Value > 0)
                .ToList();
            EventAggregator.GetEvent<InvalidateChartEvent>().Publish(InvalidateType.Hard);
        }

        private static List<CollectedPointViewModel> Points(IList<IEcuParameter> model, string timeKey, string pressureKey)
        {
            var times = model.Where(x => x.Key.StartsWith(timeKey)).OrderBy(x => x.Index).ToList();
            var pressures = model.Where(x => x.Key.StartsWith(pressureKey)).OrderBy(x => x.Index).ToList();
            return times.Zip(pressures, (t, p) => new CollectedPointViewModel(t, p)).ToList();
        }

        private static decimal Direction(object parameter)
        {
            return Convert.ToDecimal(parameter, CultureInfo.InvariantCulture);
        }

        private void MoveLineCommandExecute(object obj)
        {
            ChangeLine(() => LineDataSource.MoveLine(LineDataSource.MoveValue + Direction(obj) * Step));
        }

        private void TiltLineCommandExecute(object obj)
        {
            ChangeLine(() => LineDataSource.TiltLine(LineDataSource.TiltValue + Direction(obj) * Step));
        }

        /// <summary>
        /// The points moved together are reported (and with auto-save written) once, not per
        /// point, and only when one of them moved.
        /// </summary>
        private void ChangeLine(Action change)
        {
            var before = Model.Select(x => x.Value).ToList();
            NotifyParameter = false;
            try
            {
                change();
            }
            finally
            {
                NotifyParameter = true;
            }

            if (!before.SequenceEqual(Model.Select(x => x.Value)))
            {
                NotifyParameterChanged();
            }
        }

        private void MovePointCommandExecute(object obj)
        {
            LineDataSource.MoveCurrentPoint((double)(Direction(obj) * Step), 0);
        }

        /// <summary>
        /// After confirmation the line goes back to its default points (pdsvarst.db) and is written.
        /// </summary>
        private async void ResetLineCommandExecute(object obj)
        {
            try
            {
                var answer = await NotificationService.ShowAskMessage(Strings.AskResetLine, Strings.CalibrationStrategy, MessageDialogStyle.AffirmativeAndNegative);
                if (answer != MessageDialogResult.Affirmative)
                {
                    return;
                }

                IsBusy = true;
                DriverProfileService.LoadDefaultParameters(Model);
                ParametersWrite();
                BeginEdit();
                ParametersCancelled();
            }
            catch (Exception ex)
            {
                LogService.WriteErrorLog(ex);
                await NotificationService.ShowMessage(Strings.UnableToWriteParameters, Strings.CalibrationStrategy);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async void ClearPoints(bool petrol)
        {
            try
            {
                var answer = await NotificationService.ShowAskMessage(petrol ? Strings.ClearFuelPointsQuestion : Strings.ClearGasPointsQuestion,
                    Strings.CalibrationStrategy, MessageDialogStyle.AffirmativeAndNegative);
                if (answer != MessageDialogResult.Affirmative)
                {
                    return;
                }

                if (petrol)
                {
                    EcuControlService.ClearFuelPoints();
                }
                else
                {
                    EcuControlService.ClearGasPoints();
                }

                LoadCollectedPoints();
            }
            catch (Exception ex)
            {
                LogService.WriteErrorLog(ex);
                await NotificationService.ShowMessage(Strings.UnableClearPoints, Strings.CalibrationStrategy);
            }
        }
    }
}
