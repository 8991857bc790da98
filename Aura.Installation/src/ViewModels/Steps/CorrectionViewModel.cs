/*
 * Drives the installer's correction step for a gas vaporizer, with a temperature map and a
 * pressure map that are edited, plotted and written to the ECU or to the driver profile. Each map
 * has two rows of 16 cells. Row 0 is the read-only axis (°C or BAR) and row 1 is the editable
 * percent correction. Both come from parameters that the constructor loads into Model from three
 * ECU commands. OnInitialize loads the injector model, re-reads the ECU or fills tables from the
 * injector offline, and ends with Refresh. Refresh rebuilds the rows, tilt state and selected
 * points and raises InvalidatePlot. A confirmed change of support pressure recalculates the
 * pressure row through SupportPressureCalculation. When SaveParametersImmidiately is set, that
 * change also writes the Temperature group and the vaporizer pressure to the ECU.
 */
using Aura.Comm;
using Aura.Comm.Models.Calibration;
using Aura.Comm.ViewModels;
using Aura.Core;
using Aura.Core.Common;
using Aura.Core.Common.Interfaces;
using Aura.Core.Constants;
using Aura.Core.Extensions;
using Aura.Core.Models;
using Aura.Core.MVVM;
using Aura.Diagnostic.ViewModels;
using Aura.Installation.Models;
using Aura.Installation.Models.Correction;
using Aura.Installation.Parameters;
using Aura.Installation.Resources;
using MahApps.Metro.Controls.Dialogs;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Aura.Installation.ViewModels.Steps
{
    public class CorrectionViewModel : StepViewModel
    {
        #region Private field

        /// <summary>
        /// The static initializer builds this instance the first time the type is used, so an
        /// exception thrown by the constructor appears as a TypeInitializationException at that
        /// first access.
        /// </summary>
        private static CorrectionViewModel _instance = new CorrectionViewModel(); //Added as Singleton, is not wise to implement Singleton in that way, but because of _instance assignment to the box - can use it as public static field.
        private readonly object _lockObject = new object();
        /// <summary>
        /// Support temperature in °C. The selected temperature point is drawn at this x position,
        /// with its y read from the correction row when an axis cell matches it exactly.
        /// </summary>
        private decimal _supportTemp = 40;
        /// <summary>
        /// Set outside this class; the next OnDiagnosticElapsed tick sees it, re-reads the
        /// Vaporizer and Temperature groups, refreshes and clears it.
        /// </summary>
        public static bool CanceledSaveChanges = false;
        /// <summary>
        /// Starts at DateTime.MinValue, so the first diagnostic tick always passes the one-second
        /// throttle.
        /// </summary>
        private DateTime _lastUpdate;
        /// <summary>
        /// Left axis of the temperature plot; each throttled diagnostic tick sets its range to the
        /// minimum and maximum of the temperature correction row.
        /// </summary>
        private readonly LinearAxis _temperaturePartAxis;
        private readonly LinearAxis _pressurePartAxis;
        private GasInjector _injectorModel;
        private TemperaturTiltingModel _temperatureTilting;
        private PressureTiltingModel _pressureTilting;
        private SupportPressureCalculation _pressureCalculator;
        /// <summary>
        /// While true, OnSupportPressChanged writes the tables to the ECU. The SupportPress setter
        /// raises it, and OnSupportPressChanged lowers it again on every path.
        /// </summary>
        public bool SaveParametersImmidiately;

        #endregion

        /// <summary>
        /// Raised through OnInvalidatePlot after map, live-point or axis changes, so a listener can
        /// redraw both plots.
        /// </summary>
        public event EventHandler InvalidatePlot;

        #region Properties

        public static CorrectionViewModel Instance { get { return _instance; } }

        public ICommand ResetTiltPressCommand { get; private set; }
        public ICommand ResetTiltTempCommand { get; private set; }
        public ICommand TiltLeftPressCommand { get; private set; }
        public ICommand TiltRightPressCommand { get; private set; }
        public ICommand TiltLeftTempCommand { get; private set; }
        public ICommand TiltRightTempCommand { get; private set; }
        public ICommand ResetVoltageCommand { get; private set; }
        public ICommand SupportPressCalculateCommand { get; private set; }

        public string TiltLeftDownImage { get; set; }
        public string TiltLeftUpImage { get; set; }
        public string TiltRightDownImage { get; set; }
        public string TiltRightUpImage { get; set; }

        #region Property - SupportPress

        /// <summary>
        /// The temperature axis row (°C cells) offered as choices for SupportTemp.
        /// </summary>
        public IEnumerable SupportTemps
        {
            get { return TemperatureMap[0].Cells; }
        }

        public decimal SupportTemp
        {
            get
            {
                return _supportTemp;
            }
            set
            {
                _supportTemp = value;
                OnPropertyChanged(() => SupportTemp);
                OnSupportTempChanged();
            }
        }

        /// <summary>
        /// Filled by the constructor with 181 choices from 0.70 to 2.50 BAR in steps of 0.01.
        /// </summary>
        public IEnumerable SupportPressures { get; set; }

        /// <summary>
        /// Backed by the "vaporizer_pressure" parameter, not by a field, so the getter always
        /// reflects the model.
        /// </summary>
        public decimal SupportPress
        {
            get { return this["vaporizer_pressure"].ValueDivided; }
            set
            {
                // An unchanged value does nothing. This is why the cancel branch below can
                // reassign the current value without starting another dialog.
                if (SupportPress != value)
                {
                    // Raised before the dialog so that, on confirmation, SupportPressCalc →
                    // OnSupportPressChanged writes the tables and the new pressure to the ECU.
                    SaveParametersImmidiately = true;
                    // Invoke runs an async void lambda, which returns to the caller at its first
                    // await. The setter therefore finishes before the user answers, and the rest
                    // runs later on the UI thread.
                    Application.Current.Dispatcher.Invoke(new Action(async () =>
                      {
                          bool res = await IsCanceledSupportPress(value);
                          // On a cancel the stored pressure stays as it was. The property
                          // notification moves the bound selector back to the old value.
                          if (res)
                          {
                              SaveParametersImmidiately = false;
                              SupportPress = this["vaporizer_pressure"].ValueDivided;
                              OnPropertyChanged(() => SupportPress);
                          }
                          else
                          {
                              // On a confirm the ECU write has already happened inside
                              // SupportPressCalc. This branch then stores the value rounded to two
                              // places in the model and the profile, so 1.234 is kept as 1.23.
                              CancelParametersImidiatly();
                              this["vaporizer_pressure"].ValueDivided = Math.Round(value, 2);
                              SetProfileParameter(this["vaporizer_pressure"]);
                              OnPropertyChanged(() => SupportPress);
                          }
                      }));
                }
            }
        }

        /// <summary>
        /// Returns false if the user confirmed the recalculation, otherwise true.
        /// </summary>
        private async Task<bool> IsCanceledSupportPress(decimal value)
        {
            // A dialog error makes SupportPressCalc return Negative, so an error is handled like a
            // cancel.
            return (MessageDialogResult.Affirmative != await SupportPressCalc(value));
        }

        #endregion

        /// <summary>
        /// Holds two points at the same x, the live pressure, spanning the correction row from
        /// minimum to maximum. The plot shows this as a vertical red line.
        /// </summary>
        public ThreadSafeObservableCollection<DataPoint> CurrentPressurePoint { get; }

        public ThreadSafeObservableCollection<DataPoint> CurrentTemperaturePoint { get; }

        /// <summary>
        /// Holds at most one point, the support temperature and its correction, drawn as a blue
        /// marker.
        /// </summary>
        public ThreadSafeObservableCollection<DataPoint> SelectedTemperaturePoint { get; }

        public ThreadSafeObservableCollection<DataPoint> SelectedPressurePoint { get; }

        public PlotModel PressureModel { get; }
        public PlotModel TemperatureModel { get; }

        public ObservableCollection<MapRow> TemperatureMap { get; }
        public ObservableCollection<MapRow> PressureMap { get; }

        /// <summary>
        /// Static and shared by all instances; the VoltageInfluence getter may append the current
        /// value to it.
        /// </summary>
        public static List<decimal> VoltageInfluenceList { get; set; }

        /// <summary>
        /// Set from the injector model in OnInitialize; both are zero when no injector model is
        /// available.
        /// </summary>
        public decimal MinInfluence { get; private set; }
        public decimal MaxInfluence { get; private set; }

        public decimal VoltageInfluence
        {
            get
            {
                // FirstOrDefault yields zero when the current value is missing. In that case the
                // value is appended and the list change announced, so a selector bound to the list
                // can show it. For example, 0.37 not in the list ends up at its end.
                var res = VoltageInfluenceList.FirstOrDefault(x => x == this["valve_voltage_influence"].ValueDivided);
                if (res == decimal.Zero)
                {
                    res = this["valve_voltage_influence"].ValueDivided;
                    VoltageInfluenceList.Add(res);
                    OnPropertyChanged(() => VoltageInfluenceList);
                }

                // The getter returns the parameter value itself, whatever the lookup above found.
                return this["valve_voltage_influence"].ValueDivided;
            }
            set
            {
                // Only a real change is recorded. The old value is read through the getter before
                // the assignment, so the change log gets both values formatted to two decimals,
                // such as "0.40" replacing "0.35".
                if (this["valve_voltage_influence"].ValueDivided != value)
                {
                    OnParameterChanged(this["valve_voltage_influence"].Title, value.ToString("N2"), VoltageInfluence.ToString("N2"), this["valve_voltage_influence"].Group, true, true, null, true);
                    this["valve_voltage_influence"].ValueDivided = value;
                    SetProfileParameter(this["valve_voltage_influence"]);
                    OnPropertyChanged(() => VoltageInfluence);
                }
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Call order matters: commands and the theme hook first, then the parameter model and the
        /// maps, then the plots that bind to the maps, and last the ECU read.
        /// </summary>
        public CorrectionViewModel()
            : base()
        {
            ResetVoltageCommand = new DelegateCommand(ResetVoltageCommandExecute, ResetVoltageCommandCanExecute);
            ResetTiltTempCommand = new DelegateCommand(ResetTiltTempCommandExecute, ResetTiltTempCommandCanExecute);
            ResetTiltPressCommand = new DelegateCommand(ResetTiltPressCommandExecute, ResetTiltPressCommandCanExecute);
            TiltRightTempCommand = new DelegateCommand(TiltRightTempCommandExecute, TiltRightTempCommandCanExecute);
            TiltLeftTempCommand = new DelegateCommand(TiltLeftTempCommandExecute, TiltLeftTempCommandCanExecute);
            TiltRightPressCommand = new DelegateCommand(TiltRightPressCommandExecute, TiltRightPressCommandCanExecute);
            TiltLeftPressCommand = new DelegateCommand(TiltLeftPressCommandExecute, TiltLeftPressCommandCanExecute);
            SupportPressCalculateCommand = new AsyncCommand(SupportPressCalculateCommandExecute, SupportPressCalculateCommandCanExecute, null);
            // Lets the communication module re-theme the plots and tilt images later by calling
            // ColorCorrectionTab with a theme name.
            CommunicationModule.ColorCorrectionTab = (target) => ColorCorrectionTab(target);

            VoltageInfluenceList = CorrectionVmParameters.VoltageInfluenceList;

            #region ECU Parameters

            // Any failure while building the model or the maps is rethrown with a wrapping
            // message, so construction fails.
            try
            {
                _pressureCalculator = new SupportPressureCalculation(this);
                _temperatureTilting = new TemperaturTiltingModel(this);
                _pressureTilting = new PressureTiltingModel(this);
                CurrentPressurePoint = new ThreadSafeObservableCollection<DataPoint>();
                CurrentTemperaturePoint = new ThreadSafeObservableCollection<DataPoint>();

                PressureMap = new ThreadSafeObservableCollection<MapRow>();
                TemperatureMap = new ThreadSafeObservableCollection<MapRow>();

                SelectedTemperaturePoint = new ThreadSafeObservableCollection<DataPoint>();
                SelectedPressurePoint = new ThreadSafeObservableCollection<DataPoint>();

                // Model starts with the Vaporizer parameters, and the Temperature and WVaporizer
                // parameters are appended. Every ECU read and write below works on this one list.
                Model = EcuParameterService.GetCommandParameters(EcuCommand.Vaporizer).ToList();
                AddRange(EcuParameterService.GetCommandParameters(EcuCommand.Temperature));
                AddRange(EcuParameterService.GetCommandParameters(EcuCommand.WVaporizer));
                SupportPressures = new List<decimal>();
                // 181 steps: 0.7 + 0.01 × 180 = 2.5, so the list runs from 0.70 to 2.50 inclusive.
                for (var i = 0; i < 181; i++)
                {
                    (SupportPressures as List<decimal>).Add(0.7m + 0.01m * i);
                }

                // ReSharper disable InconsistentNaming
                var itemsVaporizerTemparature = Model.Where(x => x.Command == (byte)EcuCommand.Vaporizer).OrderBy(x => x.Index);
                // Vaporizer parameters are sorted by Index. The first 16 form the disabled °C axis
                // row and the rest form the editable % row, so TemperatureMap[0] is always the
                // axis and [1] the correction.
                var rowH1 = new MapRow(itemsVaporizerTemparature.Take(16).ToArray()) { RowHeader = "°C", IsEnabled = false, Host = this };
                TemperatureMap.Add(rowH1);
                var rowH2 = new MapRow(itemsVaporizerTemparature.Skip(16).ToArray()) { RowHeader = "%", IsEnabled = true, Host = this };
                TemperatureMap.Add(rowH2);

                // The pressure map is built from the parameters of EcuCommand.Temperature in the
                // same layout: 16 BAR axis cells, then the % correction cells.
                var itemsVaporizerPressure = Model.Where(x => x.Command == (byte)EcuCommand.Temperature).OrderBy(x => x.Index);
                var rowHP1 = new MapRow(itemsVaporizerPressure.Take(16).ToArray()) { RowHeader = "BAR", IsEnabled = false, Host = this };
                PressureMap.Add(rowHP1);
                MapRow rowHP2 = new MapRow(itemsVaporizerPressure.Skip(16).ToArray()) { RowHeader = "%", IsEnabled = true, Host = this };
                PressureMap.Add(rowHP2);
            }
            catch (Exception ex)
            {
                // The inner exception keeps the original cause for the log.
                throw new Exception("Invalid temp/press correction paramaters", ex);
            }
            // ReSharper restore InconsistentNaming

            #endregion

            #region Diagnostic list

            SetDiagnosticFilter(new[] { "injectorcontrol", "allparameters", "rpm", "gasavg", "injectortiming", "presscol", "diffpress", "tempgas", "tempvap", "pressvap", "volt", "correction", "gastank_level", "lambda" });

            #endregion

            #region Plots

            // Exceptions during plot setup are caught and discarded, and construction goes on to
            // the ECU read.
            try
            {
                TemperatureModel = new PlotModel
                {
                    IsLegendVisible = false,
                    PlotMargins = new OxyThickness(70, 0, 40, 25),
                };

                // Each plot adds this left (correction %) axis first and the bottom value axis
                // second. ColorCorrectionTab addresses them as Axes[0] and Axes[1].
                _temperaturePartAxis = new LinearAxis()
                {
                    MajorStep = 10,
                    Position = AxisPosition.Left,
                    AxislineThickness = 2,
                    PositionAtZeroCrossing = true,
                    MajorGridlineStyle = LineStyle.Dash,
                    MinorGridlineStyle = LineStyle.Dash,
                    IsPanEnabled = false,
                    AxisDistance = 35,
                    StartPosition = 0,
                    EndPosition = 1
                };

                TemperatureModel.Axes.Add(_temperaturePartAxis);

                // Bottom axis for the map's x values (°C here). AbsoluteMinimum 0 stops it from
                // showing negative values.
                var temperatureValAxis = new LinearAxis()
                {
                    AbsoluteMinimum = 0,
                    IsPanEnabled = false,
                    Position = AxisPosition.Bottom,
                    MinorGridlineStyle = LineStyle.Dash,
                    MajorGridlineStyle = LineStyle.Dash,
                    StartPosition = 0,
                    EndPosition = 1,
                };
                TemperatureModel.Axes.Add(temperatureValAxis);

                // Green line of the map itself. MapRowDataPointCollection pairs axis-row and
                // correction-row cells into points.
                LineSeries temperatureMap = new LineSeries
                {
                    TrackerFormatString = "{0}\n{4:0.##}",
                    ItemsSource = new MapRowDataPointCollection(TemperatureMap),
                    Color = OxyColors.LimeGreen,
                    StrokeThickness = 2,
                    Title = Strings.TemperatureStep
                };

                TemperatureModel.Series.Add(temperatureMap);

                // Red vertical line for the live reading, filled by OnDiagnosticElapsed.
                LineSeries currentTemperature = new LineSeries
                {
                    TrackerFormatString = "{0}\n{4:0.##}",
                    ItemsSource = CurrentTemperaturePoint,
                    Color = OxyColors.Red,
                    StrokeThickness = 2,
                };

                TemperatureModel.Series.Add(currentTemperature);

                // Blue marker for the selected support temperature, filled by
                // OnSupportTempChanged.
                LineSeries currentP = new LineSeries
                {
                    TrackerFormatString = "{0}\n{4:0.##}",
                    ItemsSource = SelectedTemperaturePoint,
                    MarkerType = MarkerType.Circle,
                    MarkerFill = OxyColors.Blue,
                    Color = OxyColors.Blue,
                    StrokeThickness = 2,
                };

                TemperatureModel.Series.Add(currentP);

                PressureModel = new PlotModel
                {
                    IsLegendVisible = false,
                    PlotMargins = new OxyThickness(70, 0, 40, 25),
                };

                _pressurePartAxis = new LinearAxis()
                {
                    Position = AxisPosition.Left,
                    MajorGridlineStyle = LineStyle.Dash,
                    MinorGridlineStyle = LineStyle.Dash,
                    AxislineThickness = 2,
                    MajorStep = 10,
                    PositionAtZeroCrossing = true,
                    IsPanEnabled = false,
                    AxisDistance = 35,
                    StartPosition = 0,
                    EndPosition = 1,
                };

                PressureModel.Axes.Add(_pressurePartAxis);

                var pressureValAxis = new LinearAxis()
                {
                    AbsoluteMinimum = 0,
                    IsPanEnabled = false,
                    Position = AxisPosition.Bottom,
                    MinorGridlineStyle = LineStyle.Dash,
                    MajorGridlineStyle = LineStyle.Dash,
                    StartPosition = 0,
                    EndPosition = 1,
                };
                PressureModel.Axes.Add(pressureValAxis);

                LineSeries pressureMap = new LineSeries
                {
                    TrackerFormatString = "{0}\n{4:0.##}",
                    ItemsSource = new MapRowDataPointCollection(PressureMap),
                    Color = OxyColors.LimeGreen,
                    StrokeThickness = 2,
                    Title = Strings.PressureStep
                };

                PressureModel.Series.Add(pressureMap);

                LineSeries currentPressure = new LineSeries
                {
                    TrackerFormatString = "{0}\n{4:0.##}",
                    ItemsSource = CurrentPressurePoint,
                    Color = OxyColors.Red,
                    StrokeThickness = 2,
                };

                PressureModel.Series.Add(currentPressure);
                LineSeries selectedP = new LineSeries
                {
                    TrackerFormatString = "{0}\n{4:0.##}",
                    ItemsSource = SelectedPressurePoint,
                    MarkerType = MarkerType.Circle,
                    MarkerFill = OxyColors.Blue,
                    Color = OxyColors.Blue,
                    StrokeThickness = 2,
                };

                PressureModel.Series.Add(selectedP);
                // Applies the current theme now that both plot models and their axes exist.
                ColorCorrectionTab(CommunicationModule.ThemeName);
            }
            catch (Exception)
            {
            }
            #endregion

            #region Get data from ECU
            // Connected: all three command groups are read. Otherwise only the Vaporizer group is
            // requested.
            if (EcuControlService.CanQuery)
            {
                GetParameters((byte)EcuCommand.Vaporizer, Model);
                GetParameters((byte)EcuCommand.Temperature, Model);
                GetParameters((byte)EcuCommand.WVaporizer, Model);
            }
            else
            {
                GetParameters((byte)EcuCommand.Vaporizer, Model);
            }
            #endregion
        }

        #endregion

        #region Commands

        #region ResetVoltage
        /// <summary>
        /// Needs an injector model, because the reset value comes from it.
        /// </summary>
        private bool ResetVoltageCommandCanExecute(object obj)
        {
            return !IsBusy && _injectorModel != null;
        }

        private void ResetVoltageCommandExecute(object obj)
        {
            try
            {
                // Assigning through the property records the change, stores it in the profile and
                // notifies the view.
                if (_injectorModel != null) VoltageInfluence = (decimal)_injectorModel.VoltageInfluence;
            }
            catch (Exception ex)
            {
                LogService.WriteErrorLog(ex);
            }


        }
        #endregion

        #region ResetTiltPressure

        private bool ResetTiltPressCommandCanExecute(object obj)
        {
            return !IsBusy && _injectorModel != null;
        }

        private void ResetTiltPressCommandExecute(object obj)
        {
            try
            {
                // Clears the selected point first. The SupportPress notification then brings the
                // selector back to the stored pressure.
                SelectedPressurePoint.Clear(); //in order to remove artifacts when switching from vacuum to vapor
                OnPropertyChanged(() => SupportPress);

                if (EcuControlService.CanQuery) //Support press is really important and some times error occures in calculation on 0, so if canQuery - that means bluetooth is connected and is better not to allow recalculate pressure.
                {
                    // Only when connected: the support pressure for the recalculation comes from
                    // the latest auto-calibration result. No result means no recalculation.
                    var finalResult = new AutoCalibrationService().GetCalibrationResult();

                    if (finalResult != null)
                    {
                        // Support pressure is vaporizer pressure minus collector pressure. For
                        // example, pressvap 1.30 and presscol 0.20 give 1.10.
                        decimal calibratedPress = finalResult.Parameter("pressvap").ValueDivided -
                                                                finalResult.Parameter("presscol").ValueDivided;
                        if (calibratedPress == decimal.Zero) calibratedPress = decimal.One; //Prevent  0 pressure, because of exceptions in calculation steps.
                        _pressureCalculator.RecalculatePressure(_injectorModel, calibratedPress);
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.WriteErrorLog(ex);
            }
        }

        #endregion

        #region TiltLeft

        /// <summary>
        /// Pressure tilting needs a selected point, so both pressure tilt commands stay disabled
        /// until SelectedPressurePoint has one.
        /// </summary>
        private bool TiltLeftPressCommandCanExecute(object obj)
        {
            return !IsBusy && SelectedPressurePoint.Any();
        }

        private bool TiltRightPressCommandCanExecute(object obj)
        {
            return !IsBusy && SelectedPressurePoint.Any();
        }

        private void TiltLeftPressCommandExecute(object obj)
        {
                try
                {
                // The command parameter must be a boxed decimal. Any other value makes the cast
                // throw, and the exception is only logged.
                decimal val = (decimal)obj;
                _pressureTilting.TiltLeft(val);

                }

                catch (Exception ex)
                {
                    LogService.WriteErrorLog(ex);
                }
        }
        #endregion

        #region TiltRight

        private void TiltRightPressCommandExecute(object obj)
        {
                try
                {
                    decimal val = (decimal)obj;
                    _pressureTilting.TiltRight(val);
                }

                catch (Exception ex)
                {
                    LogService.WriteErrorLog(ex);
                }

        }

        #endregion

        #region ResetTiltTemperature

        private void ResetTiltTempCommandExecute(object obj)
        {
            // Held false while the cells are rewritten. The catch below does not rethrow, so it is
            // set back to true even when the reset fails.
            CanSaveParamtersImidiatly = false;
            try
            {
                // SetTemperaturesTable fills the model directly; its corrections go in again
                // through the cells, which record each change as the map's reset does.
                var cells = TemperatureMap[1].Cells;
                // Snapshot of the correction values before SetTemperaturesTable overwrites the
                // models.
                var oldValues = cells.Select(x => x.Value).ToList();
                SetTemperaturesTable();
                for (var i = 0; i < cells.Count; i++)
                {
                    // The model is put back to its snapshot value before the cell is assigned.
                    // Each cell assignment then starts from the value held before the reset.
                    var value = cells[i].Value;
                    cells[i].Model.ValueDivided = oldValues[i];
                    cells[i].Value = value;
                }
            }

            catch (Exception ex)
            {
                LogService.WriteErrorLog(ex);
            }
            // After the loop the tables are saved as one batch. Offline they go to the profile;
            // online they are written only when AutoSave is on.
            CanSaveParamtersImidiatly = true;

            // Written once, not cell by cell (offline kept in the profile, the axis too).
            if (!EcuControlService.CanQuery) SetProfileParameters();
            else if (AutoSave) WriteParametersCommand.Execute(null);
        }

        /// <summary>
        /// Copies the injector's default temperature table into the Temp and Tempcorr parameters by
        /// raw Value, one column per cell.
        /// </summary>
        private void SetTemperaturesTable()
        {
            // Requires _injectorModel. OnInitialize calls this only when the model is not null,
            // and the reset command is disabled without it.
            var temparr = ParameterTypeService.GetCorrection(_injectorModel).ToList();

            foreach (var item in temparr)
            {
                // The row with Id 1 fills the 16 axis temperatures. Any other Id fills the 16
                // corrections.
                if (item.Id == 1)
                {
                    this["Temp1"].Value = item.Col1;
                    this["Temp2"].Value = item.Col2;
                    this["Temp3"].Value = item.Col3;
                    this["Temp4"].Value = item.Col4;
                    this["Temp5"].Value = item.Col5;
                    this["Temp6"].Value = item.Col6;
                    this["Temp7"].Value = item.Col7;
                    this["Temp8"].Value = item.Col8;
                    this["Temp9"].Value = item.Col9;
                    this["Temp10"].Value = item.Col10;
                    this["Temp11"].Value = item.Col11;
                    this["Temp12"].Value = item.Col12;
                    this["Temp13"].Value = item.Col13;
                    this["Temp14"].Value = item.Col14;
                    this["Temp15"].Value = item.Col15;
                    this["Temp16"].Value = item.Col16;
                }
                else
                {
                    this["Tempcorr1"].Value = item.Col1;
                    this["Tempcorr2"].Value = item.Col2;
                    this["Tempcorr3"].Value = item.Col3;
                    this["Tempcorr4"].Value = item.Col4;
                    this["Tempcorr5"].Value = item.Col5;
                    this["Tempcorr6"].Value = item.Col6;
                    this["Tempcorr7"].Value = item.Col7;
                    this["Tempcorr8"].Value = item.Col8;
                    this["Tempcorr9"].Value = item.Col9;
                    this["Tempcorr10"].Value = item.Col10;
                    this["Tempcorr11"].Value = item.Col11;
                    this["Tempcorr12"].Value = item.Col12;
                    this["Tempcorr13"].Value = item.Col13;
                    this["Tempcorr14"].Value = item.Col14;
                    this["Tempcorr15"].Value = item.Col15;
                    this["Tempcorr16"].Value = item.Col16;
                    // The loop ends at the first row whose Id is not 1. Rows after it are ignored,
                    // including an Id 1 row that comes later.
                    break;
                }
            }
        }

        private bool ResetTiltTempCommandCanExecute(object obj)
        {
            return !IsBusy && _injectorModel != null;
        }

        #endregion

        #region TiltTemperatureLeft

        /// <summary>
        /// Temperature tilting has no selected-point or injector condition; it only waits for the
        /// view model to be idle.
        /// </summary>
        private bool TiltLeftTempCommandCanExecute(object obj)
        {
            return !IsBusy;
        }

        private void TiltLeftTempCommandExecute(object obj)
        {

            try
            {
                decimal val = (decimal)obj;
                _temperatureTilting.TiltLeft(val);
            }
            catch (Exception ex)
            {
                LogService.WriteErrorLog(ex);
            }
        }
        #endregion

        #region TiltTemperatureRight

        private bool TiltRightTempCommandCanExecute(object obj)
        {
            return !IsBusy;
        }

        private void TiltRightTempCommandExecute(object obj)
        {

            try
            {
                decimal val = (decimal)obj;
                _temperatureTilting.TiltRight(val);
            }

            catch (Exception ex)
            {
                LogService.WriteErrorLog(ex);
            }


        }
        #endregion

        #region SupportPressure

        /// <summary>
        /// Asks the user whether to recalculate the support pressure and returns the answer; <see cref="MessageDialogResult.Negative"/> on error.
        /// </summary>
        public async Task<MessageDialogResult> SupportPressCalc(object obj)
        {
            // Negative is the default, so a failed cast or a dialog error returns Negative.
            var result = MessageDialogResult.Negative;

            try
            {
                // IsBusy stays true while the dialog is open, which disables every command whose
                // CanExecute checks it.
                IsBusy = true;

                // obj must be a boxed decimal. Any other type throws here, and the exception is
                // caught and logged.
                var value = (decimal)obj;
                result = await NotificationService.ShowAskMessage(Strings.AskRecalculateSupportPressure, Strings.CorrectionStep, MessageDialogStyle.AffirmativeAndNegative);
                if (MessageDialogResult.Affirmative == result)
                {
                    OnSupportPressChanged(value, false);
                }
            }
            catch (Exception ex)
            {
                LogService.WriteErrorLog(ex);
            }
            // Runs after the catch, so IsBusy is cleared on every path.
            IsBusy = false;

            return result;
        }

        private bool SupportPressCalculateCommandCanExecute(object arg)
        {
            // The type test guarantees that the decimal cast in the execute method succeeds.
            return !IsBusy && arg is decimal;
        }

        /// <summary>
        /// Same flow as SupportPressCalc, but async void: the dialog answer is not returned to the
        /// caller.
        /// </summary>
        private async void SupportPressCalculateCommandExecute(object obj)
        {
            IsBusy = true;
            try
            {
                var value = (decimal)obj;
                var result = await NotificationService.ShowAskMessage(Strings.AskRecalculateSupportPressure, Strings.CorrectionStep, MessageDialogStyle.AffirmativeAndNegative);
                if (MessageDialogResult.Affirmative == result)
                {
                    OnSupportPressChanged(value, false);
                }
            }
            catch (Exception ex)
            {
                LogService.WriteErrorLog(ex);
            }
            IsBusy = false;
        }


        /// <summary>
        /// Recolors text and major gridlines of both plots and picks the day or night tilt icons.
        /// It needs the plot models built in the constructor.
        /// </summary>
        private void ColorCorrectionTab(string target)
        {
            // Only "Dark" and "Light" change anything. Any other name keeps the current colors and
            // images but still raises the image notifications.
            if (target == "Dark")
            {
                TemperatureModel.TextColor = OxyColors.White;
                PressureModel.TextColor = OxyColors.White;
                TemperatureModel.Axes[0].MajorGridlineColor = OxyColors.Gray;
                TemperatureModel.Axes[1].MajorGridlineColor = OxyColors.Gray;
                PressureModel.Axes[0].MajorGridlineColor = OxyColors.Gray;
                PressureModel.Axes[1].MajorGridlineColor = OxyColors.Gray;
                TiltLeftDownImage = Constants.CorTiltLeftDownNight;
                TiltLeftUpImage= Constants.CorTiltLeftUpNight;
                TiltRightDownImage= Constants.CorTiltRightDownNight;
                TiltRightUpImage = Constants.CorTiltRightUpNight;
            }
            else if (target == "Light")
            {
                // Light gridlines use black at alpha 64 of 255, about a quarter opaque.
                TemperatureModel.TextColor = OxyColors.Black;
                PressureModel.TextColor = OxyColors.Black;
                TemperatureModel.Axes[0].MajorGridlineColor = OxyColor.FromArgb(64, 0, 0, 0);
                TemperatureModel.Axes[1].MajorGridlineColor = OxyColor.FromArgb(64, 0, 0, 0);
                PressureModel.Axes[0].MajorGridlineColor = OxyColor.FromArgb(64, 0, 0, 0);
                PressureModel.Axes[1].MajorGridlineColor = OxyColor.FromArgb(64, 0, 0, 0);
                TiltLeftDownImage = Constants.CorTiltLeftDown;
                TiltLeftUpImage = Constants.CorTiltLeftUp;
                TiltRightDownImage = Constants.CorTiltRightDown;
                TiltRightUpImage = Constants.CorTiltRightUp;
            }
            // The image properties are plain auto-properties, so the view learns of new values
            // only from these notifications.
            OnPropertyChanged(() => TiltLeftDownImage);
            OnPropertyChanged(() => TiltLeftUpImage);
            OnPropertyChanged(() => TiltRightDownImage);
            OnPropertyChanged(() => TiltRightUpImage);
        }

        #endregion

        #endregion

        #region public methods

        /// <summary>
        /// Called by map rows when a cell changes, to forward the change to the base change
        /// tracking.
        /// </summary>
        internal void OnMapRowChanged(string title, string value = null, string oldvalue = null, string group = null)
        {
            OnParameterChanged(title, value, oldvalue, group, false, true, null, true);
        }

        #endregion

        #region ovverided methods

        /// <summary>
        /// After a cancel or a write, Refresh redraws rows, points and plots from the model.
        /// </summary>
        protected override void ParametersCancelled()
        {
            Refresh();
        }

        protected override void ParametersWritten()
        {
            Refresh();
        }

        /// <summary>
        /// Called on step start and on every connect. Failures in the injector part are logged and
        /// the method goes on; failures in the loading part are rethrown.
        /// </summary>
        protected override void OnInitialize()
        {
            try
            {
                // Connected: the injector comes from the ECU; otherwise from the driver profile.
                // Either source can yield null.
                _injectorModel = EcuControlService.CanQuery ? EcuControlService.GetInjectorModel() :DriverProfileService.GetInjectorModel();

                if (_injectorModel != null)
                {
                    MinInfluence = (decimal)_injectorModel.VoltageInfluenceMin;
                    MaxInfluence = (decimal)_injectorModel.VoltageInfluenceMax;
                }
                else
                {
                    MinInfluence = decimal.Zero;
                    MaxInfluence = decimal.Zero;
                }
                OnPropertyChanged(() => MinInfluence);
                OnPropertyChanged(() => MaxInfluence);
            }
            catch (Exception ex)
            {
                LogService.WriteErrorLog(ex);
            }


            try
            {
                // The re-read is skipped while DiagnosticBaseViewModel.IsAskedToSave is set.
                if (EcuControlService.CanQuery && !DiagnosticBaseViewModel.IsAskedToSave)
                {
                    GetParameters((byte)EcuCommand.Vaporizer, Model);
                    GetParameters((byte)EcuCommand.Temperature, Model);
                    GetParameters((byte)EcuCommand.WVaporizer, Model);
                }
                // isInitial true places the selected pressure point without recalculating the
                // pressure map.
                OnSupportTempChanged();
                OnSupportPressChanged(null, true);

                // Offline only: the temperature tables are filled from the injector's defaults.
                if (!EcuControlService.CanQuery && _injectorModel != null) 
                {
                    SetTemperaturesTable();
                }

                if (!EcuControlService.CanQuery && _injectorModel != null) 
                {
                    // Offline only: the 16 pressure corrections are derived from the injector flow
                    // data. For example, with StaticFlowSlpm 100 and StaticFlowSlope 0.5:
                    // flowConstant 0.6 and slopeConstant 0.01/0.5 + 0.6 = 0.62.
                    var flowConstant = _injectorModel.StaticFlowSlpm * 0.006m;
                    var slopeConstant = 0.01m / _injectorModel.StaticFlowSlope + flowConstant;

                    for (int i = 0; i < 16; i++)
                    {
                        {
                            // Deviation from 1.01 BAR scaled by the slope. With slope 0.5, an axis
                            // cell of 2.01 gives 0.5 and a cell of 1.01 gives 0.
                            var correction = _injectorModel.StaticFlowSlope * (PressureMap[0].Cells[i].Model.ValueDivided - 1.01M);
                            // Continuing the example, 0.62 / (0.5 + 0.62) ≈ 0.5536, so the next
                            // line gives (1 − 0.5536) × −100 ≈ −44.64%. A StaticFlowSlope of zero
                            // makes the division above throw, and the outer catch rethrows it.
                            var ratio = slopeConstant / (correction + slopeConstant);
                            correction = (1 - ratio) * -100;
                            // Clamped to ±50%. With the same constants, an axis cell of 0.51 gives
                            // ratio 0.62 / 0.37 ≈ 1.676 and +67.6%, which is stored as 50.
                            if (correction > 50) { correction = 50; }
                            if (correction < -50) { correction = -50; }
                            PressureMap[1].Cells[i].Model.ValueDivided = correction;
                        }
                    }
                }
                // BeginEdit comes before Refresh, in the same order OnSupportPressChanged uses
                // after a write.
                BeginEdit();
                Refresh();
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to load data from ECU", ex);
            }
        }

        /// <summary>
        /// Rebuilds every map row from its parameters and resets both tilt models. It then
        /// recomputes the selected points without recalculating pressure, notifies all bindings and
        /// requests a plot redraw.
        /// </summary>
        private void Refresh()
        {
            foreach (MapRow row in PressureMap)
            {
                row.Refresh();
            }

            foreach (MapRow row in TemperatureMap)
            {
                row.Refresh();
            }

            // Tilt state is reset so a later tilt starts from the values just loaded.
            _temperatureTilting.Reset();
            _pressureTilting.Reset();
            OnSupportPressChanged(null,true);
            OnSupportTempChanged();

            // An empty property name signals that every property may have changed, so all bindings
            // re-read.
            OnPropertyChanged(string.Empty);

            OnInvalidatePlot();
        }

        /// <summary>
        /// Null-conditional invoke: with no subscriber the call does nothing.
        /// </summary>
        public void OnInvalidatePlot()
        {
            InvalidatePlot?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The live lines are cleared because no diagnostic readings arrive while disconnected.
        /// </summary>
        protected override void OnDisconnected()
        {
            base.OnDisconnected();
            CurrentTemperaturePoint.Clear();
            CurrentPressurePoint.Clear();
            OnInvalidatePlot();
        }

        /// <summary>
        /// A new connection reloads the injector model and the ECU tables through the full
        /// initialization.
        /// </summary>
        protected override void OnConnected()
        {
            OnInitialize();
        }

        /// <summary>
        /// Runs on each diagnostic tick. Every exception in it is caught and discarded, so a bad
        /// tick leaves the plots as they were.
        /// </summary>
        protected override void OnDiagnosticElapsed()
        {
            try
            {
                // A cancelled save elsewhere makes the next tick re-read the Vaporizer and
                // Temperature groups and redraw from them.
                if (CanceledSaveChanges)
                {
                    GetParameters((byte)EcuCommand.Vaporizer, Model);
                    GetParameters((byte)EcuCommand.Temperature, Model);
                    Refresh();
                    CanceledSaveChanges = false;
                }

                // The lock keeps the check and update of _lastUpdate together when ticks overlap.
                lock (_lockObject)
                {
                    // Redraws at most once per second; ticks in between change nothing.
                    if (DateTime.Now - _lastUpdate > TimeSpan.FromSeconds(1.0))
                    {
                        _lastUpdate = DateTime.Now;

                        CurrentTemperaturePoint.Clear();
                        // Without a "tempgas" reading, the live temperature line is left empty.
                        var tempGas = DiagnosticViewModels.FirstOrDefault(x => x.Key == "tempgas");
                        if (tempGas != null)
                        {
                            // The gas temperature is clamped into the axis row's range. With an
                            // axis from 10 to 120 °C, a reading of 130 is drawn at 120 and a
                            // reading of 5 at 10.
                            var itemsX = Math.Min((double)TemperatureMap[0].Cells.Max(x => x.Value), (double)tempGas.Value);
                            itemsX = Math.Max((double)TemperatureMap[0].Cells.Min(x => x.Value), itemsX);
                            CurrentTemperaturePoint.Add(new DataPoint(itemsX, (double)TemperatureMap[1].Cells.Min(x => x.Value)));
                            CurrentTemperaturePoint.Add(new DataPoint(itemsX, (double)TemperatureMap[1].Cells.Max(x => x.Value)));
                        }

                        CurrentPressurePoint.Clear();
                        // The live pressure uses DiffPress, clamped the same way into the BAR axis
                        // range.
                        var pressure = Math.Min((double)PressureMap[0].Cells.Max(x => x.Value), (double)DiffPress);
                        pressure = Math.Max((double)PressureMap[0].Cells.Min(x => x.Value), pressure);
                        CurrentPressurePoint.Add(new DataPoint(pressure, (double)PressureMap[1].Cells.Min(x => x.Value)));
                        CurrentPressurePoint.Add(new DataPoint(pressure, (double)PressureMap[1].Cells.Max(x => x.Value)));

                        // Each part axis spans exactly the correction row's minimum to maximum, so
                        // the red line runs from the bottom of the plot to its top.
                        _temperaturePartAxis.Maximum = TemperatureMap[1].Cells.Max(x => (double)x.Value);
                        _temperaturePartAxis.Minimum = TemperatureMap[1].Cells.Min(x => (double)x.Value);

                        _pressurePartAxis.Maximum = PressureMap[1].Cells.Max(x => (double)x.Value);
                        _pressurePartAxis.Minimum = PressureMap[1].Cells.Min(x => (double)x.Value);

                        OnInvalidatePlot();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// The temperature correction at SupportTemp becomes the single selected point.
        /// </summary>
        private void OnSupportTempChanged()
        {
            SelectedTemperaturePoint.Clear();
            decimal val = 0;
            // Exact match only: with SupportTemp 40 and an axis cell of 40 at index 3, y is
            // TemperatureMap[1] cell 3. With no match the point is drawn at (40, 0).
            var index = TemperatureMap[0].Cells.FindIndex(x => x.Value == SupportTemp);
            if (index != -1)
            {
                val = TemperatureMap[1].Cells[index].Value;
            }
            SelectedTemperaturePoint.Add(new DataPoint((double)SupportTemp, (double)val));
        }

        /// <summary>
        /// Places the selected pressure point and, unless isInitial, recalculates the pressure map
        /// for the given pressure. It writes to the ECU only while SaveParametersImmidiately is
        /// set.
        /// </summary>
        private void OnSupportPressChanged(decimal? pressure, bool isInitial)
        {
            // A null argument means the currently stored support pressure.
            if (pressure == null) pressure = SupportPress;

            // Recalculation needs an injector model; without one only the marker moves.
            if (_injectorModel != null && !isInitial) _pressureCalculator.RecalculatePressure(_injectorModel, pressure.Value);

            // Reached from a confirmed SupportPress change through SupportPressCalc, after the
            // setter has raised the flag.
            if (SaveParametersImmidiately)
            {
                try
                {
                    // Of all groups in Model, only the Temperature command group, which holds the
                    // pressure map, is written, and only while connected.
                    foreach (var group in Model.GroupBy(x => x.Command))
                    {
                        if (group.Key == (byte)EcuCommand.Temperature)
                        {
                            if (EcuControlService.CanQuery)
                            {
                                EcuControlService.SetParameters(group.Key, group.ToArray());
                            }
                        }
                    }
                    // The written table is the new baseline; cleared first, so Refresh does not
                    // write again.
                    SaveParametersImmidiately = false;
                    BeginEdit();
                    Refresh();

                    // A fresh WVaporizer list is read from the ECU so that only vaporizer_pressure
                    // changes in the block written back. It is rounded to two places, so 1.234 is
                    // sent as 1.23.
                    var vaporizerPresseParameter =
                    EcuParameterService.GetCommandParameters(EcuCommand.WVaporizer).ToList();
                    GetParameters((byte)EcuCommand.WVaporizer, vaporizerPresseParameter);

                    vaporizerPresseParameter.FirstOrDefault(x => x.Key == "vaporizer_pressure").ValueDivided = Math.Round(pressure.Value, 2);
                    if (EcuControlService.CanQuery)
                    {
                        EcuControlService.SetParameters((byte)EcuCommand.WVaporizer, vaporizerPresseParameter);
                    }
                }
                catch (Exception ex)
                {
                    LogService.WriteErrorLog(ex);
                }
            }

            // Also cleared here, so an exception in the write or the not-saving path leaves the
            // flag false as well.
            SaveParametersImmidiately = false;

            SelectedPressurePoint.Clear();
            decimal val = 0;
            // Exact match on the axis row: a pressure that is not one of the 16 BAR cells places
            // the marker at y = 0.
            var index = PressureMap[0].Cells.FindIndex(x => x.Value == pressure);
            if (index != -1)
            {
                val = PressureMap[1].Cells[index].Value;
            }
            SelectedPressurePoint.Add(new DataPoint((double)pressure.Value, (double)val));
        }

        /// <summary>
        /// Recomputes both selected markers from the stored support values without recalculating
        /// the pressure map or writing anything.
        /// </summary>
        public void UpdateSelectedPressurePoint()
        {
            decimal val = 0;
            var index = PressureMap[0].Cells.FindIndex(x => x.Value == SupportPress);
            if (index != -1)
            {

                val = PressureMap[1].Cells[index].Value;
            }
            SelectedPressurePoint.Clear();
            SelectedPressurePoint.Add(new DataPoint((double)SupportPress, (double)val));
            OnSupportTempChanged();
        }
        #endregion

    }
}
