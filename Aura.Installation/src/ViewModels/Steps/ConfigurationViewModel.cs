/*
 * Gathers the ECU parameters for the configuration step and exposes them as bindable properties
 * for the injector, engine, gas type, switch-over conditions, reducer pressure, etalon time and
 * gas level sensor. The constructor builds Model from three read blocks and keeps a separate
 * WorkingTimes block, and OnInitialize fills them from the ECU and then resolves the selected
 * catalog entries from the raw values. Most setters follow one pattern: compare with the stored
 * parameter, report the change through OnParameterChanged, write the value, copy it into the
 * profile with SetProfileParameter, then raise PropertyChanged. Choices that touch many parameters
 * (injector, gas type, reducer pressure) first ask the user on the UI dispatcher and apply the
 * change only after an affirmative answer. Injector and gas type changes then run
 * WriteParametersCommand when the step is idle and an ECU is reachable or its connection was lost.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Aura.Comm;
using Aura.Comm.Models.ECU;
using Aura.Comm.ViewModels;
using Aura.Core.Common;
using Aura.Core.Common.Interfaces;
using Aura.Core.Extensions;
using Aura.Core.Models;
using Aura.Core.MVVM;
using Aura.Installation.Models;
using Aura.Installation.Parameters;
using Aura.Installation.Resources;
using MahApps.Metro.Controls.Dialogs;

namespace Aura.Installation.ViewModels.Steps {
    /// <summary>
    /// Parameters are reached by key through the indexer inherited from StepViewModel, so every key
    /// string below must match a parameter present in Model or added to it with AddRange.
    /// </summary>
    public class ConfigurationViewModel : StepViewModel {
        /// <summary>
        /// Each of these three fields starts as the first entry of its catalog list and is not
        /// changed again inside this class.
        /// </summary>
        private Core.Models.ConditionDelayTime _conditionDelayTimeModel;
        private Core.Models.DelayTimesAfterReductor _delayTimesAfterReductorModel;
        private Core.Models.FuelOverlapCounter _fuelOverlapCounterModel;
        /// <summary>
        /// Static hook that EngineTypeId invokes after an engine change, but only when no live ECU
        /// can be queried; it is null-checked, so leaving it unset is allowed.
        /// </summary>
        public static Action ResetAdaptTableHeaders;
        /// <summary>
        /// Filled on the first injector change from ReadParametersTemps and appended to Model once;
        /// later calls reuse the same list.
        /// </summary>
        private IEnumerable<IEcuParameter> _temperatureParameters;
        /// <summary>
        /// The three map caches below are each loaded once, sorted by Id, and appended to Model the
        /// first time OnInjectorChanged needs them.
        /// </summary>
        private IEnumerable<IEcuParameter> _mapCellParameters;
        private IEnumerable<IEcuParameter> _mapColumnHeaderParameters;
        private IEnumerable<IEcuParameter> _mapRowHeaderParameters;
        /// <summary>
        /// Currently selected injector; the InjectorId getter overwrites it on every read, so it
        /// follows the raw valve_type value.
        /// </summary>
        private GasInjectorTypeViewModel _injectorModel;
        private EngineType _engineTypeModel;
        private GasType _gasTypeModel;
        private ExtraImpulsType _extraImpulsModel;
        private ExtraInfluenceType _extraInfluenceModel;
        private InjectionTypes _injectionTypeModel;
        /// <summary>
        /// Backing field for WarnUser, set by OnWarnUser and cleared on deinitialize and
        /// disconnect.
        /// </summary>
        private bool _warnUser;
        private bool _isInfluenceEnabled;
        /// <summary>
        /// Holds a formatter instead of a string so the tooltip text is rebuilt from the current
        /// EtalonTime each time it is read.
        /// </summary>
        private Func<string> _etalonTimeTooltip;
        /// <summary>
        /// Gauge for the gastank_level key, taken from the diagnostic list or created in the
        /// constructor.
        /// </summary>
        private readonly ParameterViewModel _gasTankLevelParameter;
        private bool _isCheckedGasTankButton;
        private GasLevelSensorType _levelGaugeType;
        /// <summary>
        /// True only while ValidateReverseTypeLevels runs, letting the Level setters accept values
        /// that break the ordering rules for the moment.
        /// </summary>
        private bool _ignoreValidation;
        private bool _canEditSensorParameter;
        /// <summary>
        /// Taken from the ECU when it can be queried, otherwise from the driver profile;
        /// UpdateTooltip reads its Title and TankSize.
        /// </summary>
        public GasInjector InjectorModel;

        /// <summary>
        /// Order matters here: the parameter blocks go into Model first, then catalog lists and
        /// default selections, then the gas tank gauge, pressure list and injector source, and
        /// finally the etalon time command.
        /// </summary>
        public ConfigurationViewModel() {
            // Limits the diagnostic parameters this step follows to the listed keys.
            SetDiagnosticFilter("injectorcontrol", "allparameters", "rpm", "gasavg",
                "injectortiming", "presscol", "diffpress", "tempgas", "tempvap", "pressvap",
                "volt", "correction", "gastank_level", "lambda");
            try {
                // Model is the concatenation of blocks A, B and C; WorkingTimes comes from C6 and
                // stays out of Model, so block reads and profile updates over Model never touch
                // it.
                Model = EcuParameterService.GetCommandParameters(EcuCommand.ReadParametersA).ToList();
                Model = Model.Concat(EcuParameterService.GetCommandParameters(EcuCommand.ReadParametersB)).ToList();
                Model = Model.Concat(EcuParameterService.GetCommandParameters(EcuCommand.ReadParametersC)).ToList();
                WorkingTimes = EcuParameterService.GetCommandParameters(EcuCommand.ReadParametersC6).ToList();
            } catch(Exception e) {
                // Any failure while fetching the parameter definitions is rethrown wrapped, with
                // the original exception kept as the inner one.
                throw new Exception("Invalid injection|fuel|sensors paramaters", e);
            }

            InjectorsCountList = InjectionVmParameters.InjectorsCountList;
            ValveMinImpulsTimesList = InjectionVmParameters.ValveMinImpulsTimesList;

            GasTypes = ParameterTypeService.GasTypes;
            // FirstOrDefault leaves the default null when no gas type is marked active; the same
            // holds for the injector and engine defaults below.
            _gasTypeModel = GasTypes.FirstOrDefault(x => x.IsActive);

            // Injectors are wrapped in view models so getters such as InjectorId can append an
            // Other placeholder without touching the catalog.
            Injectors = ParameterTypeService.Injectors.Select(x => new GasInjectorTypeViewModel(x)).ToList();
            _injectorModel = Injectors.FirstOrDefault(x => x.IsActive);

            EngineTypes = ParameterTypeService.EngineTypes.ToList();
            _engineTypeModel = EngineTypes.FirstOrDefault(x => x.IsActive);

            ExtraImpuls = ParameterTypeService.ExtraImpulsTypes;
            // ExtraImpulsType returns this first entry while the ECU value of extra_impuls is
            // still 0.
            _extraImpulsModel = ExtraImpuls.FirstOrDefault();

            ExtraInfluences = ParameterTypeService.ExtraInfluenceTypes;
            _extraInfluenceModel = ExtraInfluences.FirstOrDefault();

            InjectionTypes = ParameterTypeService.InjectionTypes.ToList();
            _injectionTypeModel = InjectionTypes.FirstOrDefault();

            // These lists are static, so each new instance reassigns the same shared values for
            // every instance.
            ReductorTemp1List = FuelChangeVmParameter.ReductorTemp1List;
            DiffPressure1List = FuelChangeVmParameter.DiffPressure1List;
            RpmList = FuelChangeVmParameter.RpmList;
            SwitchOverTimeList = FuelChangeVmParameter.SwitchOverTimeList;
            ReductorTemp2List = FuelChangeVmParameter.ReductorTemp2List;
            DiffPressure2List = FuelChangeVmParameter.DiffPressure2List;
            ReducerWaitTimeList = FuelChangeVmParameter.ReducerWaitTimeList;
            DiffPressure3List = FuelChangeVmParameter.DiffPressure3List;
            LowGasTempList = FuelChangeVmParameter.LowGasTempList;
            RpmOverList = FuelChangeVmParameter.RpmOverList;
            RpmUnderList = FuelChangeVmParameter.RpmUnderList;
            EnrichRpmList = FuelChangeVmParameter.EnrichRpmList;
            EnrichRpmUnderList = FuelChangeVmParameter.EnrichRpmUnderList;
            EnrichPulseList = FuelChangeVmParameter.EnrichPulseList;
            EnrichAdditionList = FuelChangeVmParameter.EnrichAdditionList;

            ConditionDelayTime = ParameterTypeService.ConditionDelayTime;
            _conditionDelayTimeModel = ConditionDelayTime.FirstOrDefault();

            DelayTimesAfterReductor = ParameterTypeService.DelayTimesAfterReductor;
            _delayTimesAfterReductorModel = DelayTimesAfterReductor.FirstOrDefault();

            FuelOverlapCounter = ParameterTypeService.FuelOverlapCounter;
            _fuelOverlapCounterModel = FuelOverlapCounter.FirstOrDefault();

            RpmDivisors = ParameterTypeService.RpmDivisorTypes.ToList();
            LevelGaugeTypes = ParameterTypeService.GasLevelSensorTypes.ToList();
            LambdaTypes = ParameterTypeService.LambdaTypes;
            MapTypes = ParameterTypeService.MapTypes.ToList();
            SignalWireTypes = ParameterTypeService.SignalWireTypes.ToList();
            RpmSensitivityTable = ParameterTypeService.RpmSensitivityTable.ToList();

            // The gauge is created and added to the diagnostic list only when Find returns null,
            // so an existing gastank_level gauge is reused.
            _gasTankLevelParameter = DiagnosticViewModels.Find("gastank_level");
            if (_gasTankLevelParameter == null) {
                _gasTankLevelParameter = new DigitalGaugeViewModel(new EcuParameter() {
                    Key = "gastank_level",
                    Title = "title.gastanklevel",
                    Icon = "appbar_gas_tank",
                    Divider = 1000,
                    Index = 1,
                    Command = 5,
                    StringFormat = "N2",
                    Size = 2,
                    Tooltip = "tooltip.gastanklevel"
                });
                DiagnosticViewModels.Add(_gasTankLevelParameter);
            }

            // Builds 181 pressures from 0.70 in steps of 0.01: i = 0 gives 0.70, i = 30 gives 1.00
            // and i = 180 gives 2.50.
            SupportPressures = new List<decimal>();
            for (var i = 0; i < 181; i++)
                ((IList)SupportPressures).Add((decimal)0.7 + (decimal)0.01 * i);
            // CanQuery decides the source: with a live ECU the injector model is asked from the
            // controller, otherwise it comes from the driver profile.
            InjectorModel = EcuControlService.CanQuery
                ? EcuControlService.GetInjectorModel()
                : DriverProfileService.GetInjectorModel();

            // The command can run only while the step is idle and an ECU can be queried.
            ResetEtalonTimeCommand = new AsyncCommand(ResetEtalonTimeCommandExecute, ResetEtalonTimeCommandCanExecute);
        }

        public IEnumerable SupportPressures { get; set; }
        public List<EngineType> EngineTypes { get; set; }
        public IEnumerable<GasType> GasTypes { get; }
        public List<GasInjectorTypeViewModel> Injectors { get; set; }
        /// <summary>
        /// Static option lists for the switch-over properties, shared by every instance and
        /// reassigned by each constructor.
        /// </summary>
        public static IEnumerable ReductorTemp1List { get; set; }
        public static IEnumerable DiffPressure1List { get; set; }
        public static IEnumerable RpmList { get; set; }
        public static IEnumerable SwitchOverTimeList { get; set; }
        public static IEnumerable ReductorTemp2List { get; set; }
        public static IEnumerable DiffPressure2List { get; set; }
        public static IEnumerable ReducerWaitTimeList { get; set; }
        public static IEnumerable DiffPressure3List { get; set; }
        public static IEnumerable LowGasTempList { get; set; }
        public static IEnumerable RpmOverList { get; set; }
        public static IEnumerable RpmUnderList { get; set; }
        public static IEnumerable EnrichRpmList { get; set; }
        public static IEnumerable EnrichRpmUnderList { get; set; }
        public static IEnumerable EnrichPulseList { get; set; }
        public static IEnumerable EnrichAdditionList { get; set; }
        public IEnumerable<Core.Models.ConditionDelayTime> ConditionDelayTime { get; }
        public IEnumerable<Core.Models.DelayTimesAfterReductor> DelayTimesAfterReductor { get; }
        public IEnumerable<Core.Models.FuelOverlapCounter> FuelOverlapCounter { get; }
        public IEnumerable<ExtraImpulsType> ExtraImpuls { get; }
        public IEnumerable<ExtraInfluenceType> ExtraInfluences { get; }
        public List<MapType> MapTypes { get; set; }
        public List<RpmDivisorType> RpmDivisors { get; set; }
        public IEnumerable<LambdaType> LambdaTypes { get; }
        public List<GasLevelSensorType> LevelGaugeTypes { get; set; }
        public List<SignalWireType> SignalWireTypes { get; set; }
        /// <summary>
        /// Reassigned by FilterSensitivityList according to the ECU function version.
        /// </summary>
        public List<RpmSensitivityTable> RpmSensitivityTable { get; private set; }
        public IEnumerable InjectorsCountList { get; set; }
        public IEnumerable ValveMinImpulsTimesList { get; set; }
        public List<InjectionTypes> InjectionTypes { get; set; }

        /// <summary>
        /// Raises the warning flag only when a live ECU can be queried; an exception thrown while
        /// checking CanQuery is swallowed and WarnUser stays as it was.
        /// </summary>
        private void OnWarnUser() {
            try {
                if (EcuControlService.CanQuery) {
                    WarnUser = true;
                }
            } catch {
            }
        }

        /// <summary>
        /// Writes the selected injector's data into the parameters: correction tables, the map
        /// cells, columns and rows from the injector's map table, then the scalar valve settings,
        /// each copied into the profile after it is set.
        /// </summary>
        private void OnInjectorChanged() {
            if (Injector == null) {
                return;
            }
            // The temperature correction tables are refreshed before the map data.
            UpdateCorrectionTables();
            if (_mapCellParameters == null) {
                _mapCellParameters = EcuParameterService.GetCommandParameters(EcuCommand.ReadMapCells).OrderBy(x => x.Id).ToList();
                AddRange(_mapCellParameters);
            }
            // Appends the cached cells again when Model holds no ReadMapCells entry although the
            // cache is already filled, so the map keys below can be found.
            if (!Model.Any(x => x.Command == (byte)EcuCommand.ReadMapCells)) {
                AddRange(_mapCellParameters);
            }

            // A null map skips the cell copy; GetMapColumns and GetMapRows are still called with
            // that null.
            var mt = ParameterTypeService.GetMap(Injector.Model.MapTableId);
            if (mt != null) {
                // Copies Cell1..Cell256 into keys map42..map297: i = 1 reads Cell1 into map42, i =
                // 256 reads Cell256 into map297.
                for (var i = 1; i < 257; i++) {
                    // The cell is read by property name through a helper and cast to int, so the
                    // map table type must expose Cell1 to Cell256.
                    var value = (int)GetObjectParameterValue(mt, $"Cell{i}");
                    this[$"map{41 + i}"].Value = value;
                }

                // All ReadMapCells parameters are pushed into the profile in one call after the
                // loop, not one by one.
                SetAllMapProfileParameter(Model.Where(x => x.Command == (byte)EcuCommand.ReadMapCells).ToList());
            }

            if (_mapColumnHeaderParameters == null) {
                _mapColumnHeaderParameters = EcuParameterService.GetCommandParameters(EcuCommand.ReadMapColumns).OrderBy(x => x.Id).ToList();
                AddRange(_mapColumnHeaderParameters);
            }

            var mc = ParameterTypeService.GetMapColumns(mt);
            // Columns fill keys map1..map16 and rows fill map17..map32, so headers and cells share
            // the map key range without overlap.
            if (mc != null) {
                this["map1"].Value = mc.Col1;
                this["map2"].Value = mc.Col2;
                this["map3"].Value = mc.Col3;
                this["map4"].Value = mc.Col4;
                this["map5"].Value = mc.Col5;
                this["map6"].Value = mc.Col6;
                this["map7"].Value = mc.Col7;
                this["map8"].Value = mc.Col8;
                this["map9"].Value = mc.Col9;
                this["map10"].Value = mc.Col10;
                this["map11"].Value = mc.Col11;
                this["map12"].Value = mc.Col12;
                this["map13"].Value = mc.Col13;
                this["map14"].Value = mc.Col14;
                this["map15"].Value = mc.Col15;
                this["map16"].Value = mc.Col16;
                SetAllMapProfileParameter(Model.Where(x => x.Command == (byte)EcuCommand.ReadMapColumns).ToList());
            }

            if (_mapRowHeaderParameters == null) {
                _mapRowHeaderParameters = EcuParameterService.GetCommandParameters(EcuCommand.ReadMapRows).OrderBy(x => x.Id).ToList();
                AddRange(_mapRowHeaderParameters);
            }

            var mr = ParameterTypeService.GetMapRows(mt);
            if (mr != null) {
                this["map17"].Value = mr.Row1;
                this["map18"].Value = mr.Row2;
                this["map19"].Value = mr.Row3;
                this["map20"].Value = mr.Row4;
                this["map21"].Value = mr.Row5;
                this["map22"].Value = mr.Row6;
                this["map23"].Value = mr.Row7;
                this["map24"].Value = mr.Row8;
                this["map25"].Value = mr.Row9;
                this["map26"].Value = mr.Row10;
                this["map27"].Value = mr.Row11;
                this["map28"].Value = mr.Row12;
                this["map29"].Value = mr.Row13;
                this["map30"].Value = mr.Row14;
                this["map31"].Value = mr.Row15;
                this["map32"].Value = mr.Row16;
                SetAllMapProfileParameter(Model.Where(x => x.Command == (byte)EcuCommand.ReadMapRows).ToList());
            }

            // Scaled values are multiplied by their parameter's Divider and truncated to ushort;
            // for example a StaticFlowSlpm of 1.25 with a divider of 100 is stored as 125.
            this["Valve_type"].Value = Injector.Model.Id;
            this["Valve_total_time_ms"].Value = (ushort)Injector.Model.MaxImpuls;
            this["Valve_Start_Time_us"].Value = (ushort)Injector.Model.StartImpuls;
            this["Valve_Frequency_Hz"].Value = (ushort)Injector.Model.Freq;
            this["Valve_Duty_Cycle_Percentage"].Value = (ushort)Injector.Model.Duty;
            this["Flow_SLPM"].Value = (ushort)(Injector.Model.StaticFlowSlpm * this["Flow_SLPM"].Divider);
            this["Flow_Slope"].Value = (ushort)(Injector.Model.StaticFlowSlope * this["Flow_Slope"].Divider);
            this["Injector_Slope"].Value = (ushort)((decimal)Injector.Model.InjectorSlope * this["Injector_Slope"].Divider);
            this["valve_version"].Value = (byte)Injector.Model.ValveVersion;
            this["valve_voltage_level"].Value = Injector.Model.VoltageLevel;
            this["valve_voltage_influence"].Value = (ushort)((decimal)Injector.Model.VoltageInfluence * this["valve_voltage_influence"].Divider);
            this["valve_min_impuls_time"].Value = (ushort)Injector.Model.MinImpuls;
            // Each valve parameter is copied into the profile on its own after all values are set.
            SetProfileParameter(this["Valve_type"]);
            SetProfileParameter(this["Valve_total_time_ms"]);
            SetProfileParameter(this["Valve_Start_Time_us"]);
            SetProfileParameter(this["Valve_Frequency_Hz"]);
            SetProfileParameter(this["Valve_Duty_Cycle_Percentage"]);
            SetProfileParameter(this["Flow_SLPM"]);
            SetProfileParameter(this["Flow_Slope"]);
            SetProfileParameter(this["Injector_Slope"]);
            SetProfileParameter(this["valve_version"]);
            SetProfileParameter(this["valve_voltage_level"]);
            SetProfileParameter(this["valve_voltage_influence"]);
            SetProfileParameter(this["valve_min_impuls_time"]);
        }

        /// <summary>
        /// Loads the temperature parameters once, then copies the injector's correction rows: the
        /// entry with Id 1 fills Temp1..Temp16, and the first entry with any other Id fills
        /// Tempcorr1..Tempcorr16 and stops the loop.
        /// </summary>
        private void UpdateCorrectionTables() {
            if (_temperatureParameters == null) {
                _temperatureParameters = EcuParameterService.GetCommandParameters(EcuCommand.ReadParametersTemps);
                AddRange(_temperatureParameters);
            }
            foreach (var e in ParameterTypeService.GetCorrection(Injector.Model)) {
                if (e.Id == 1) {
                    this["Temp1"].Value = e.Col1;
                    this["Temp2"].Value = e.Col2;
                    this["Temp3"].Value = e.Col3;
                    this["Temp4"].Value = e.Col4;
                    this["Temp5"].Value = e.Col5;
                    this["Temp6"].Value = e.Col6;
                    this["Temp7"].Value = e.Col7;
                    this["Temp8"].Value = e.Col8;
                    this["Temp9"].Value = e.Col9;
                    this["Temp10"].Value = e.Col10;
                    this["Temp11"].Value = e.Col11;
                    this["Temp12"].Value = e.Col12;
                    this["Temp13"].Value = e.Col13;
                    this["Temp14"].Value = e.Col14;
                    this["Temp15"].Value = e.Col15;
                    this["Temp16"].Value = e.Col16;
                } else {
                    this["Tempcorr1"].Value = e.Col1;
                    this["Tempcorr2"].Value = e.Col2;
                    this["Tempcorr3"].Value = e.Col3;
                    this["Tempcorr4"].Value = e.Col4;
                    this["Tempcorr5"].Value = e.Col5;
                    this["Tempcorr6"].Value = e.Col6;
                    this["Tempcorr7"].Value = e.Col7;
                    this["Tempcorr8"].Value = e.Col8;
                    this["Tempcorr9"].Value = e.Col9;
                    this["Tempcorr10"].Value = e.Col10;
                    this["Tempcorr11"].Value = e.Col11;
                    this["Tempcorr12"].Value = e.Col12;
                    this["Tempcorr13"].Value = e.Col13;
                    this["Tempcorr14"].Value = e.Col14;
                    this["Tempcorr15"].Value = e.Col15;
                    this["Tempcorr16"].Value = e.Col16;
                    // Leaving here ignores any later correction entries, including an Id 1 entry
                    // that comes after the first other one.
                    break;
                }
            }
            // All ReadParametersTemps parameters are copied into the profile together after both
            // rows are written.
            SetProfileParameters(Model.Where(x => x.Command == (byte)EcuCommand.ReadParametersTemps));
        }

        public bool WarnUser {
            get { return _warnUser; }
            set {
                _warnUser = value;
                OnPropertyChanged(() => WarnUser);
            }
        }

        /// <summary>
        /// Any dialog result other than Affirmative counts as a cancel, so a closed dialog cancels
        /// too.
        /// </summary>
        private async Task<bool> IsCanceledReductorPressure(decimal value) {
            var result = await CorrectionViewModel.Instance.SupportPressCalc(value);
            return result != MessageDialogResult.Affirmative;
        }

        /// <summary>
        /// Compares the ECU's stored injector settings with the catalog entry of the same id and
        /// hands that entry to Injector on the first mismatch; an id missing from Injectors ends
        /// the method with no check.
        /// </summary>
        private void ValidateInjectorSettings() {
            var model = Injectors.FirstOrDefault(x => x.Id == InjectorId);
            if (model == null) {
                return;
            }

            // A valve_version newer than the catalog shows the upgrade notice and stops; an older
            // one only shows a message with a live ECU, and the checks below still run.
            if (this["valve_version"].Value > model.Model.ValveVersion) {
                InvalidFirmwareNotification.UpgradeAura();
                return;
            } else if (this["valve_version"].Value < model.Model.ValveVersion) {
                if(EcuControlService.CanQuery) {
                    NotificationService.ShowMessage(Strings.UpdateInjectorParameters);
                }
            }

            // Checks stop at the first mismatch; scaled values are compared after the same Divider
            // multiply and ushort truncation used when writing, so 1.25 with a divider of 100
            // matches a stored 125.
            if (this["Valve_type"].Value != model.Model.Id) {
                Injector = model;
                return;
            }
            // Injector only reacts when the value differs from the current selection, which the
            // InjectorId getter has just set from valve_type.
            if (this["Valve_total_time_ms"].Value != (ushort)model.Model.MaxImpuls) {
                Injector = model;
                return;
            }
            if (this["Valve_Start_Time_us"].Value != (ushort)model.Model.StartImpuls) {
                Injector = model;
                return;
            }
            if (this["Valve_Frequency_Hz"].Value != (ushort)model.Model.Freq) {
                Injector = model;
                return;
            }
            if (this["Valve_Duty_Cycle_Percentage"].Value != (ushort)model.Model.Duty) {
                Injector = model;
                return;
            }
            if (this["Flow_SLPM"].Value != (ushort)(model.Model.StaticFlowSlpm * this["Flow_SLPM"].Divider)) {
                Injector = model;
                return;
            }
            if (this["Flow_Slope"].Value != (ushort)(model.Model.StaticFlowSlope * this["Flow_Slope"].Divider)) {
                Injector = model;
                return;
            }
            if (this["Injector_Slope"].Value != (ushort)((decimal)model.Model.InjectorSlope * this["Injector_Slope"].Divider)) {
                Injector = model;
                return;
            }
            if (this["valve_voltage_level"].Value != model.Model.VoltageLevel) {
                Injector = model;
                return;
            }
        }

        /// <summary>
        /// Reading this property also resolves the selected injector; a raw id missing from the
        /// catalog gets an Other placeholder added to Injectors, so the list can show ECU values
        /// the catalog lacks.
        /// </summary>
        public long InjectorId {
            get {
                _injectorModel = Injectors.FirstOrDefault(x => x.Id == this["valve_type"].Value);
                if (_injectorModel == null) {
                    _injectorModel = new GasInjectorTypeViewModel(new GasInjector { Title = Strings.Other, Id = this["valve_type"].Value });
                    Injectors.Add(_injectorModel);
                }
                return this["valve_type"].Value;
            }
            // A new id is applied only after the user confirms; the question runs through the UI
            // dispatcher.
            set {
                if (this["valve_type"].Value != value) {
                    // Dispatcher.Invoke with an async lambda returns at the first await, so the
                    // setter returns before the user answers and the rest runs later on the
                    // dispatcher.
                    Application.Current.Dispatcher.Invoke(new Action(async () => {
                        if (await IsCanceledAskAsync(Strings.AskToChangeInjector)) {
                            // On cancel the stored value is assigned back, which equals
                            // valve_type, so the setter does nothing and only the notification
                            // below makes the view revert.
                            InjectorId = this["valve_type"].Value;
                            OnPropertyChanged(() => InjectorId);
                        } else {
                            // Confirmed path: pending parameter changes are cancelled, and with a
                            // live ECU the injectors are switched off and the UI thread pauses 50
                            // ms before the new id is written.
                            OnWarnUser();
                            CancelParametersImidiatly();
                            if (EcuControlService.CanQuery) {
                                EcuControlService.SwitchInjectors(false);
                                Thread.Sleep(50);
                            }
                            this["valve_type"].Value = value;
                            SetProfileParameter(this["valve_type"]);
                            // Assigning Injector runs OnInjectorChanged through its setter, which
                            // rewrites the valve and map parameters for the new injector.
                            Injector = Injectors.FirstOrDefault(x => x.Id == value);
                            // The write command runs only when the step is idle, Model exists, and
                            // the ECU is reachable or its connection was reported lost.
                            if (!IsBusy && Model != null) {
                                if (EcuControlService.CanQuery || EcuControlService.IsConnectionLost) {
                                    WriteParametersCommand.Execute(null);
                                }
                            }
                            OnPropertyChanged(() => InjectorId);
                            // ValveMinImpulsTime is notified because OnInjectorChanged rewrites
                            // valve_min_impuls_time.
                            OnPropertyChanged(() => ValveMinImpulsTime);
                        }
                    }));
                }
            }
        }

        /// <summary>
        /// The private setter dereferences both the current and the new value once they differ, so
        /// both must be non-null then.
        /// </summary>
        public GasInjectorTypeViewModel Injector {
            get { return _injectorModel; }
            private set {
                if (_injectorModel != value) {
                    // Counts as a change only when the models differ by Equals or the ids differ;
                    // the change is reported with the old selection before the field is replaced.
                    if (!_injectorModel.Model.Equals(value.Model) || _injectorModel.Id != value.Id) {
                        OnParameterChanged(this["Valve_type"].Title, value, _injectorModel, this["Valve_type"].Group, true, true, "Valve_type", false);
                        _injectorModel = value;
                        OnInjectorChanged();
                        OnPropertyChanged(() => Injector);
                    }
                }
            }
        }

        /// <summary>
        /// Works on the divided value and logs old and new with one decimal, for example 2.5
        /// against 3.0.
        /// </summary>
        public decimal ValveMinImpulsTime {
            get { return this["valve_min_impuls_time"].ValueDivided; }
            set {
                if (this["valve_min_impuls_time"].ValueDivided != value) {
                    OnParameterChanged(this["valve_min_impuls_time"].Title, value.ToString("N1"), ValveMinImpulsTime.ToString("N1"), this["valve_min_impuls_time"].Group);
                    this["valve_min_impuls_time"].ValueDivided = value;
                    SetProfileParameter(this["valve_min_impuls_time"]);
                    OnPropertyChanged(() => ValveMinImpulsTime);
                }
            }
        }

        /// <summary>
        /// Same placeholder rule as InjectorId: an engine id outside the catalog adds an Other
        /// entry so the value can be shown.
        /// </summary>
        public long EngineTypeId {
            get {
                _engineTypeModel = EngineTypes.FirstOrDefault(x => x.Id == this["engine_type"].Value);
                if (_engineTypeModel == null) {
                    _engineTypeModel = new EngineType { Title = Strings.Other, Id = this["engine_type"].Value };
                    EngineTypes.Add(_engineTypeModel);
                }
                return this["engine_type"].Value;
            }
            set {
                // The old title is looked up through the getter before the raw value is replaced,
                // so the change log gets both titles.
                if (this["engine_type"].Value != (int)value) {
                    var oldModel = EngineTypes.FirstOrDefault(x => x.Id == EngineTypeId);
                    var newModel = EngineTypes.FirstOrDefault(x => x.Id == value);
                    this["engine_type"].Value = (int)value;
                    OnParameterChanged(this["engine_type"].Title, newModel?.Title, oldModel?.Title,
                        this["engine_type"].Group);
                    Thread.Sleep(50);
                    SetProfileParameter(this["engine_type"]);
                    // ExtraImpulsType is notified after an engine change so its binding reads the
                    // value again.
                    OnPropertyChanged(() => ExtraImpulsType);
                    // The adaptation table headers are reset only in offline mode.
                    if(!EcuControlService.CanQuery) {
                        ResetAdaptTableHeaders?.Invoke();
                    }
                }
            }
        }

        public ExtraImpulsType ExtraImpulsType {
            get {
                // Reading with extra_impuls 0 returns the cached model without touching
                // IsInfluenceEnabled.
                if (this["extra_impuls"].Value == 0) {
                    // Возврат значения, если на ECU нет данных (начальные условия)
                    return _extraImpulsModel;
                } else {
                    // The influence flag is checked against the previously cached model before it
                    // is replaced; this getter can turn the flag on but never off.
                    if (_extraImpulsModel.Id != 1 && this["extra_influence"].IsEnabled) {
                        IsInfluenceEnabled = true;
                    }
                    // Returns null when no impulse type has the raw value.
                    return _extraImpulsModel = ExtraImpuls.FirstOrDefault(x => x.Value == this["extra_impuls"].Value);
                }
            }
            set {
                var newExtraImpuls = value;
                // The value comparison uses ValueDivided while the write uses the raw Value, and
                // nothing happens when they already match.
                if (this["extra_impuls"].ValueDivided != newExtraImpuls.Value) {
                    _extraImpulsModel = value;
                    var oldModel = ExtraImpuls.FirstOrDefault(x => x.Value == this["extra_impuls"].Value);
                    var newModel = ExtraImpuls.FirstOrDefault(x => x == _extraImpulsModel);
                    this["extra_impuls"].Value = _extraImpulsModel.Value;
                    OnParameterChanged(this["extra_impuls"].Title, newModel?.ToString(), oldModel?.ToString(), this["extra_impuls"].Group);
                    SetProfileParameter(this["extra_impuls"]);
                    OnPropertyChanged(() => ExtraImpulsType);
                    // Choosing the type with Id 1 resets the influence to its first entry and
                    // disables it; any other type enables it only if the extra_influence parameter
                    // is enabled.
                    if (_extraImpulsModel.Id == 1) {
                        ExtraInfluenceType = ExtraInfluences.FirstOrDefault();
                        IsInfluenceEnabled = false;
                    } else if (_extraImpulsModel.Id != 1 && this["extra_influence"].IsEnabled) {
                        IsInfluenceEnabled = true;
                    }
                }
            }
        }

        public bool IsInfluenceEnabled {
            get { return _isInfluenceEnabled; }
            set {
                _isInfluenceEnabled = value;
                OnPropertyChanged(() => IsInfluenceEnabled);
            }
        }

        /// <summary>
        /// Unlike ExtraImpulsType, this getter sets IsInfluenceEnabled both ways on every read once
        /// extra_influence is non-zero, so the flag always follows the current selection.
        /// </summary>
        public ExtraInfluenceType ExtraInfluenceType {
            get {
                if (this["extra_influence"].Value == 0) {
                    // Возврат значения, если на ECU нет данных (начальные условия)
                    return _extraInfluenceModel;
                } else {
                    if (_extraImpulsModel.Id != 1 && this["extra_influence"].IsEnabled) {
                        IsInfluenceEnabled = true;
                    } else {
                        IsInfluenceEnabled = false;
                    }
                    // Returns null when no influence type has the raw value.
                    return _extraInfluenceModel = ExtraInfluences.FirstOrDefault(x => x.Value == this["extra_influence"].Value);
                }
            }
            set {
                var newExtraInfluence = value;
                // Nothing is written or reported when the divided value already equals the new
                // type's Value.
                if (this["extra_influence"].ValueDivided != newExtraInfluence.Value) {
                    _extraInfluenceModel = value;
                    var oldModel = ExtraInfluences.FirstOrDefault(x => x.Value == this["extra_influence"].Value);
                    var newModel = ExtraInfluences.FirstOrDefault(x => x == _extraInfluenceModel);
                    this["extra_influence"].Value = _extraInfluenceModel.Value;
                    OnParameterChanged(this["extra_influence"].Title, newModel?.ToString(), oldModel?.ToString(), this["extra_influence"].Group);
                    SetProfileParameter(this["extra_influence"]);
                    OnPropertyChanged(() => ExtraInfluenceType);
                }
            }
        }


        #region Switch-over conditions and petrol addition (0x09), chosen from the lists above

        /// <summary>
        /// Each property maps one key; the rpm and pulse properties expose the raw Value as long,
        /// the others the ValueDivided, and all setters go through SetFuelChange.
        /// </summary>
        public decimal ReductorTemp1 {
            get { return this["p2g_vaporizer_temp_over"].ValueDivided; }
            set { SetFuelChange("p2g_vaporizer_temp_over", value); }
        }

        public decimal DiffPressure1 {
            get { return this["p2g_differential_pressure_over"].ValueDivided; }
            set { SetFuelChange("p2g_differential_pressure_over", value); }
        }

        public long Rpm {
            get { return this["p2g_rpm_over"].Value; }
            set { SetFuelChange("p2g_rpm_over", value); }
        }

        public decimal SwitchOverTime {
            get { return this["Switch_Over_Time"].ValueDivided; }
            set { SetFuelChange("Switch_Over_Time", value); }
        }

        public decimal ReductorTemp2 {
            get { return this["g2p_vaporizer_temp_under"].ValueDivided; }
            set { SetFuelChange("g2p_vaporizer_temp_under", value); }
        }

        public decimal DiffPressure2 {
            get { return this["g2p_differential_pressure_under"].ValueDivided; }
            set { SetFuelChange("g2p_differential_pressure_under", value); }
        }

        public decimal ReducerWaitTime {
            get { return this["Reducer_Wait_Time"].ValueDivided; }
            set { SetFuelChange("Reducer_Wait_Time", value); }
        }

        public decimal DiffPressure3 {
            get { return this["g2p_differential_pressure_over"].ValueDivided; }
            set { SetFuelChange("g2p_differential_pressure_over", value); }
        }

        // Stored with +128 so that it holds negative temperatures: 148 is 20, 118 is -10.
        public decimal LowGasTemp {
            get { return this["low_gas_temp"].Value - 128; }
            set { SetFuelChange("low_gas_temp", value, 128); }
        }

        public long RpmOver {
            get { return this["g2p2g_rpm_over"].Value; }
            set { SetFuelChange("g2p2g_rpm_over", value); }
        }

        public long RpmUnder {
            get { return this["g2p2g_rpm_under"].Value; }
            set { SetFuelChange("g2p2g_rpm_under", value); }
        }

        public decimal EnrichRpm {
            get { return this["fuel_enrich_rpm_over"].ValueDivided; }
            set { SetFuelChange("fuel_enrich_rpm_over", value); }
        }

        public decimal EnrichRpmUnder {
            get { return this["fuel_enrich_rmp_under"].ValueDivided; }
            set { SetFuelChange("fuel_enrich_rmp_under", value); }
        }

        public long EnrichPulse {
            get { return this["fuel_enrich_pulse_over_ms"].Value; }
            set { SetFuelChange("fuel_enrich_pulse_over_ms", value); }
        }

        public decimal EnrichAddition {
            get { return this["fuel_enrich_addition_time_us"].ValueDivided; }
            set { SetFuelChange("fuel_enrich_addition_time_us", value); }
        }

        /// <summary>
        /// Shared setter for the switch-over properties: the stored value minus offset is compared
        /// with the new one, old and new are logged with the parameter's StringFormat, value plus
        /// offset is stored, and PropertyChanged is raised for the calling property through
        /// CallerMemberName.
        /// </summary>
        private void SetFuelChange(string key, decimal value, decimal offset = 0, [CallerMemberName] string property = null) {
            var parameter = this[key];
            // Setting LowGasTemp to -10 with offset 128 stores 118 as the divided value; setting
            // -10 again finds 118 - 128 equal and does nothing.
            if (parameter.ValueDivided - offset != value) {
                OnParameterChanged(parameter.Title, value.ToString(parameter.StringFormat),
                    (parameter.ValueDivided - offset).ToString(parameter.StringFormat), parameter.Group);
                parameter.ValueDivided = value + offset;
                SetProfileParameter(parameter);
                OnPropertyChanged(property);
            }
        }

        #endregion

        /// <summary>
        /// Like InjectorId, the change is asked on the dispatcher and applied after the setter
        /// returns; on cancel the stored value is assigned back so only the notification runs.
        /// </summary>
        public long GasTypeId {
            get {
                return this["gas_type"].Value;
            }
            set {
                if (this["gas_type"].Value != (int)value) {
                    Application.Current.Dispatcher.Invoke(new Action(async () => {
                        if (await IsCanceledAskAsync(Strings.AskToChangeGasType)) {
                            GasTypeId = this["gas_type"].Value;
                            OnPropertyChanged(() => GasTypeId);
                        } else {
                            CancelParametersImidiatly();
                            // The old title is looked up before gas_type is overwritten, so the
                            // change log gets both titles.
                            var oldModel = GasTypes.FirstOrDefault(x => x.Id == GasTypeId);
                            var newModel = GasTypes.FirstOrDefault(x => x.Id == value);
                            this["gas_type"].Value = (int)value;
                            OnParameterChanged(this["gas_type"].Title, newModel?.Title, oldModel?.Title,
                                this["gas_type"].Group, true, true, "gas_type", false);
                            Thread.Sleep(50);
                            SetProfileParameter(this["gas_type"]);
                            // Offline, the default map column parameters are reset for the new gas
                            // type together with the reducer pressure.
                            if (!EcuControlService.CanQuery) {
                                // Takes the first 16 default column parameters; the non-zero
                                // branch indexes 0 to 15, so the list must hold at least 16 of
                                // them.
                                var prms = EcuParameterService.GetCommandParameters(EcuCommand.ReadMapColumnsDefault).Take(16).ToList();
                                // Gas type 0 loads the stored defaults into the 16 columns and
                                // sets the reducer pressure to 1; any other type writes the fixed
                                // column values below and sets the pressure to 1.8.
                                if (value == 0) {
                                    this["vaporizer_pressure"].ValueDivided = 1;
                                    SetProfileParameter(this["vaporizer_pressure"]);
                                    DriverProfileService.LoadDefaultParameters(prms);
                                    DriverProfileService.UpdateProfileParameters(prms);
                                } else {
                                    prms[0].Value = 7;
                                    prms[1].Value = 9;
                                    prms[2].Value = 12;
                                    prms[3].Value = 15;
                                    prms[4].Value = 16;
                                    prms[5].Value = 17;
                                    prms[6].Value = 18;
                                    prms[7].Value = 19;
                                    prms[8].Value = 20;
                                    prms[9].Value = 21;
                                    prms[10].Value = 22;
                                    prms[11].Value = 25;
                                    prms[12].Value = 28;
                                    prms[13].Value = 30;
                                    prms[14].Value = 31;
                                    prms[15].Value = 35;
                                    DriverProfileService.UpdateProfileParameters(prms);
                                    this["vaporizer_pressure"].ValueDivided = (decimal)1.8;
                                    SetProfileParameter(this["vaporizer_pressure"]);
                                }
                            }
                            // The write command runs only when the step is idle, Model exists, and
                            // the ECU is reachable or its connection was reported lost.
                            if (!IsBusy && Model != null) {
                                if (EcuControlService.CanQuery || EcuControlService.IsConnectionLost) {
                                    WriteParametersCommand.Execute(null);
                                }
                            }
                            // ReductorPressure is notified because the offline branch rewrites
                            // vaporizer_pressure.
                            OnPropertyChanged(() => ReductorPressure);
                            OnPropertyChanged(() => GasTypeId);
                        }
                    }));
                }
            }
        }

        /// <summary>
        /// A new pressure is applied only if the support pressure command can run and the user
        /// confirms the calculation dialog.
        /// </summary>
        public decimal ReductorPressure {
            get {
                return this["vaporizer_pressure"].ValueDivided;
            }
            set {
                if (ReductorPressure != value) {
                    // для принудительное сохранения
                    CorrectionViewModel.Instance.SaveParametersImmidiately = true;
                    if (CorrectionViewModel.Instance.SupportPressCalculateCommand.CanExecute(value)) {
                        Application.Current.Dispatcher.Invoke(new Action(async () => {
                            // On cancel the stored value is assigned back, which equals
                            // ReductorPressure, so only the notification runs and the view
                            // reverts.
                            if (await IsCanceledReductorPressure(value)) {
                                ReductorPressure = this["vaporizer_pressure"].ValueDivided;
                                OnPropertyChanged(() => ReductorPressure);
                            } else {
                                CancelParametersImidiatly();
                                // The pressure is rounded to two decimals, so 1.256 is stored as
                                // 1.26; this path does not run WriteParametersCommand.
                                this["vaporizer_pressure"].ValueDivided = Math.Round(value, 2);
                                SetProfileParameter(this["vaporizer_pressure"]);
                                OnPropertyChanged(() => ReductorPressure);
                            }
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// With a live ECU whose function version is below 5, only rows with no FwVersion are
        /// offered; offline or with version 5 and up the full table is used.
        /// </summary>
        private void FilterSensitivityList() {
            if (EcuControlService.CanQuery && EcuControlService.Connection.FunctionVersion < 5) {
                RpmSensitivityTable = ParameterTypeService.RpmSensitivityTable.Where(x => x.FwVersion == null).ToList();
            } else {
                RpmSensitivityTable = ParameterTypeService.RpmSensitivityTable.ToList();
            }
            OnPropertyChanged(() => RpmSensitivityTable);
        }

        public bool IsEnabledGasTankButton {
            // функция доступна только для реального ECU
            get { return EcuControlService.CanQuery && EcuControlService.GetFunctionVersion() >= 4; }
        }

        public bool IsCheckedGasTankButton {
            get {
                return _isCheckedGasTankButton;
            }
            set {
                _isCheckedGasTankButton = value;
                OnPropertyChanged(() => IsCheckedGasTankButton);
            }
        }

        #region Level gauge

        /// <summary>
        /// There is no equality check, so every assignment, even of the same type, runs
        /// OnLevelGaugeChanged again.
        /// </summary>
        public GasLevelSensorType LevelGaugeType {
            get { return _levelGaugeType; }
            set {
                _levelGaugeType = value;
                OnPropertyChanged(() => LevelGaugeType);

                OnLevelGaugeChanged();
            }
        }

        /// <summary>
        /// With updateLevels the five levels and the sensor flags are copied from the catalog type,
        /// null becoming 0; a raw 2800 becomes 2.8 after the divide by 1000.
        /// </summary>
        private void OnLevelGaugeChanged(bool updateLevels = true) {
            if (LevelGaugeType == null) {
                return;
            }
            if (updateLevels) {
                // IsLevelGaugeChanging makes the Level setters skip their ordering checks, so
                // catalog levels can be written in any order.
                IsLevelGaugeChanging = true;
                Level1 = LevelGaugeType.ValueHH == null ? 0 : (decimal)LevelGaugeType.ValueHH / 1000;
                Level2 = LevelGaugeType.ValueHM == null ? 0 : (decimal)LevelGaugeType.ValueHM / 1000;
                Level3 = LevelGaugeType.ValueMM == null ? 0 : (decimal)LevelGaugeType.ValueMM / 1000;
                Level4 = LevelGaugeType.ValueML == null ? 0 : (decimal)LevelGaugeType.ValueML / 1000;
                Level5 = LevelGaugeType.ValueLL == null ? 0 : (decimal)LevelGaugeType.ValueLL / 1000;
                SensorParam = LevelGaugeType.Sensor_param ?? 0;
                IsLevelGaugeChanging = false;
            }

            // Titles are matched in lower case: a reserve type allows editing levels and sensor
            // flags, a software type allows neither and reads the working-time block, and any
            // other type allows levels only.
            if (LevelGaugeType.Title.ToLower().Contains("reserve")) {
                CanEditLevel = true;
                CanEditSensorParameter = true;
            } else if (LevelGaugeType.Title.ToLower().Contains("software")) {
                CanEditLevel = false;
                CanEditSensorParameter = false;
                OnSoftwareSensorSelected();
            } else {
                CanEditLevel = true;
                CanEditSensorParameter = false;
            }

            // The flag properties are notified because SensorParam may have been replaced above.
            OnPropertyChanged(() => IsLowohm);
            OnPropertyChanged(() => IsReverse);
        }

        /// <summary>
        /// True only inside OnLevelGaugeChanged while the catalog levels are being copied.
        /// </summary>
        public bool IsLevelGaugeChanging { get; private set; }

        /// <summary>
        /// Same placeholder rule as InjectorId: a sensor id missing from the catalog adds an Other
        /// entry.
        /// </summary>
        public long LevelGaugeId {
            get {
                _levelGaugeType = LevelGaugeTypes.FirstOrDefault(x => x.Id == this["Level_Sensor_Type"].Value);
                if (_levelGaugeType == null) {
                    _levelGaugeType = new GasLevelSensorType { Title = Strings.Other, Id = this["Level_Sensor_Type"].Value };
                    LevelGaugeTypes.Add(_levelGaugeType);
                }
                return this["Level_Sensor_Type"].Value;
            }
            set {
                if (this["Level_Sensor_Type"].Value != value) {
                    var oldModel = LevelGaugeTypes.FirstOrDefault(x => x.Id == LevelGaugeId);
                    var newModel = LevelGaugeTypes.FirstOrDefault(x => x.Id == value);
                    this["Level_Sensor_Type"].Value = value;
                    OnParameterChanged(this["Level_Sensor_Type"].Title, newModel?.Title, oldModel?.Title,
                        this["Level_Sensor_Type"].Group);
                    SetProfileParameter(this["Level_Sensor_Type"]);
                    OnPropertyChanged(() => LevelGaugeId);
                    // Assigning LevelGaugeType last reloads the levels and flags from the new
                    // catalog type; a null newModel makes OnLevelGaugeChanged return at once.
                    LevelGaugeType = newModel;
                }
            }
        }

        public decimal Level1 {
            // High
            get { return this["Gas_Level_HH"].ValueDivided; }
            set {
                // Normal mode needs Level1 > Level2 > Level3 > Level4 > Level5, reverse mode the
                // opposite order; a value that breaks it is dropped silently with no notification.
                if (!IsLevelGaugeChanging) {
                    if (IsReverse) {
                        if (value >= Level2 && !_ignoreValidation) {
                            return;
                        }
                    } else {
                        // In normal mode with Level2 at 2.0, setting Level1 to 1.9 is ignored and
                        // 2.1 is accepted.
                        if (value <= Level2 && !_ignoreValidation) {
                            return;
                        }
                    }
                }
                if (this["Gas_Level_HH"].ValueDivided != value) {
                    OnParameterChanged(this["Gas_Level_HH"].Title, value.ToString("N2"),
                        Level1.ToString("N2"), this["Gas_Level_HH"].Group);
                    this["Gas_Level_HH"].ValueDivided = value;
                    SetProfileParameter(this["Gas_Level_HH"]);
                    OnPropertyChanged(() => Level1);
                }
            }
        }

        public decimal Level2 {
            // High Medium
            get { return this["Gas_Level_HM"].ValueDivided; }
            set {
                // Level2 must lie strictly between its neighbours: normal mode with Level1 2.5 and
                // Level3 1.5 accepts 2.0 and ignores 2.5 or 1.2.
                if (!IsLevelGaugeChanging) {
                    if (IsReverse) {
                        if (value <= Level1 && !_ignoreValidation) {
                            return;
                        } else if (value >= Level3 && !_ignoreValidation) {
                            return;
                        }
                    } else {
                        if (value >= Level1 && !_ignoreValidation) {
                            return;
                        } else if (value <= Level3 && !_ignoreValidation) {
                            return;
                        }
                    }
                }
                if (this["Gas_Level_HM"].ValueDivided != value) {
                    OnParameterChanged(this["Gas_Level_HM"].Title, value.ToString("N2"),
                        Level2.ToString("N2"), this["Gas_Level_HM"].Group);
                    this["Gas_Level_HM"].ValueDivided = value;
                    SetProfileParameter(this["Gas_Level_HM"]);
                    OnPropertyChanged(() => Level2);
                }
            }
        }

        public decimal Level3 {
            // Medium Medium
            get { return this["Gas_Level_MM"].ValueDivided; }
            set {
                // Level3 must lie strictly between Level2 and Level4 in the direction set by
                // IsReverse.
                if (!IsLevelGaugeChanging) {
                    if (IsReverse) {
                        if (value <= Level2 && !_ignoreValidation) {
                            return;
                        } else if (value >= Level4 && !_ignoreValidation) {
                            return;
                        }
                    } else {
                        if (value >= Level2 && !_ignoreValidation) {
                            return;
                        } else if (value <= Level4 && !_ignoreValidation) {
                            return;
                        }
                    }
                }
                if (this["Gas_Level_MM"].ValueDivided != value) {
                    OnParameterChanged(this["Gas_Level_MM"].Title, value.ToString("N2"),
                        Level3.ToString("N2"), this["Gas_Level_MM"].Group);
                    this["Gas_Level_MM"].ValueDivided = value;
                    SetProfileParameter(this["Gas_Level_MM"]);
                    OnPropertyChanged(() => Level3);
                }
            }
        }

        public decimal Level4 {
            // Medium Low
            get { return this["Gas_Level_ML"].ValueDivided; }
            set {
                // Level4 must lie strictly between Level3 and Level5 in the direction set by
                // IsReverse.
                if (!IsLevelGaugeChanging) {
                    if (IsReverse) {
                        if (value <= Level3 && !_ignoreValidation) {
                            return;
                        } else if (value >= Level5 && !_ignoreValidation) {
                            return;
                        }
                    } else {
                        if (value >= Level3 && !_ignoreValidation) {
                            return;
                        } else if (value <= Level5 && !_ignoreValidation) {
                            return;
                        }
                    }
                }
                if (this["Gas_Level_ML"].ValueDivided != value) {
                    OnParameterChanged(this["Gas_Level_ML"].Title, value.ToString("N2"),
                        Level4.ToString("N2"), this["Gas_Level_ML"].Group);
                    this["Gas_Level_ML"].ValueDivided = value;
                    SetProfileParameter(this["Gas_Level_ML"]);
                    OnPropertyChanged(() => Level4);
                }
            }
        }

        public decimal Level5 {
            // Low
            get { return this["Gas_Level_LL"].ValueDivided; }
            set {
                // Level5 is bounded only by Level4: below it in normal mode, above it in reverse
                // mode.
                if (!IsLevelGaugeChanging) {
                    if (IsReverse) {
                        if (value <= Level4 && !_ignoreValidation) {
                            return;
                        }
                    } else if (value >= Level4 && !_ignoreValidation) {
                        return;
                    }
                }
                if (this["Gas_Level_LL"].ValueDivided != value) {
                    OnParameterChanged(this["Gas_Level_LL"].Title, value.ToString("N2"),
                        Level5.ToString("N2"), this["Gas_Level_LL"].Group);
                    this["Gas_Level_LL"].ValueDivided = value;
                    SetProfileParameter(this["Gas_Level_LL"]);
                    OnPropertyChanged(() => Level5);
                }
            }
        }

        /// <summary>
        /// Bit 1 of SensorParam; the cast to byte means only the low 8 bits count, so a SensorParam
        /// of 0 becomes 2 when this is set to true.
        /// </summary>
        public bool IsReverse {
            get { return ((byte)SensorParam).IsBitSet(1); }
            set {
                var b = (int)SensorParam;
                SensorParam = value ? b.SetBit(1) : b.UnsetBit(1);
                OnPropertyChanged(() => IsReverse);
                // Switching the direction can mirror the levels so they fit the new order.
                ValidateReverseTypeLevels();
            }
        }

        /// <summary>
        /// Inverted bit 0: a clear bit means low-ohm, so SensorParam 3 reads IsLowohm false and
        /// IsReverse true.
        /// </summary>
        public bool IsLowohm {
            get { return !((byte)SensorParam).IsBitSet(0); }
            set {
                var b = (int)SensorParam;
                SensorParam = value ? b.UnsetBit(0) : b.SetBit(0);
                OnPropertyChanged(() => IsLowohm);
            }
        }

        /// <summary>
        /// The change log gets each flag twice, once before the raw value is stored and once after,
        /// with the raw value and the flag in opposite positions.
        /// </summary>
        public long SensorParam {
            get { return this["Gas_Level_Sensor_Param"].Value; }
            set {
                if (this["Gas_Level_Sensor_Param"].Value != value) {
                    OnParameterChanged("label.reverse", value, IsReverse, this["Gas_Level_Sensor_Param"].Group);
                    OnParameterChanged("label.lowohm", value, IsLowohm, this["Gas_Level_Sensor_Param"].Group);
                    this["Gas_Level_Sensor_Param"].Value = value;
                    SetProfileParameter(this["Gas_Level_Sensor_Param"]);
                    OnParameterChanged("label.reverse", IsReverse, value, this["Gas_Level_Sensor_Param"].Group);
                    OnParameterChanged("label.lowohm", IsLowohm, value, this["Gas_Level_Sensor_Param"].Group);
                    OnPropertyChanged(() => SensorParam);
                }
            }
        }

        /// <summary>
        /// Levels are editable until OnLevelGaugeChanged picks a sensor type.
        /// </summary>
        private bool _canEditLevel = true;

        public bool CanEditLevel {
            get { return _canEditLevel; }
            private set {
                _canEditLevel = value;
                OnPropertyChanged(() => CanEditLevel);
            }
        }

        public bool CanEditSensorParameter {
            get { return _canEditSensorParameter; }
            private set {
                _canEditSensorParameter = value;
                OnPropertyChanged(() => CanEditSensorParameter);
            }
        }

        /// <summary>
        /// Reads the working-time block with a single request byte of 1 and refreshes every
        /// binding; a failure is logged and shown, not rethrown.
        /// </summary>
        private void OnSoftwareSensorSelected() {
            try {
                GetParameters((byte)EcuCommand.ReadParametersC6, WorkingTimes, new byte[] { 1 });
                OnPropertyChanged(string.Empty);
            } catch (Exception e) {
                LogService.WriteErrorLog(e);
                NotificationService.ShowMessage(Strings.UnableToGetEtalonTime);
            }
        }

        /// <summary>
        /// Runs only for reserve titles and needs LevelGaugeType to be set; the levels are read
        /// into locals first because each mirrored setter changes the neighbours of the next one.
        /// </summary>
        private void ValidateReverseTypeLevels() {
            if (LevelGaugeType.Title.ToLower().Contains("reserve")) {
                _ignoreValidation = true;
                var l1 = Level1;
                var l2 = Level2;
                var l3 = Level3;
                var l4 = Level4;
                var l5 = Level5;
                // Reverse on always mirrors the levels; reverse off mirrors only when Level1 <
                // Level2, meaning they are still ascending.
                if (IsReverse) {
                    ReversLevels(l1, l2, l3, l4, l5);
                } else {
                    if (Level1 < Level2) {
                        ReversLevels(l1, l2, l3, l4, l5);
                    }
                }
            }
            // Cleared on every path, including for types that are not reserve ones.
            _ignoreValidation = false;
        }

        /// <summary>
        /// Each level becomes 3.3 minus its old value, so 0.5, 1.0, 1.5, 2.0, 2.5 turn into 2.8,
        /// 2.3, 1.8, 1.3, 0.8 and an ascending order becomes descending.
        /// </summary>
        private void ReversLevels(decimal level1, decimal level2, decimal level3, decimal level4, decimal level5) {
            Level1 = (decimal)3.3 - level1;
            Level2 = (decimal)3.3 - level2;
            Level3 = (decimal)3.3 - level3;
            Level4 = (decimal)3.3 - level4;
            Level5 = (decimal)3.3 - level5;
        }

        #endregion

        /// <summary>
        /// Null until UpdateTooltip has stored a formatter; after that each read builds the text
        /// again from the current data.
        /// </summary>
        public string EtalonTimeTooltip {
            get {
                var result = _etalonTimeTooltip?.Invoke();
                return result;
            }
        }

        /// <summary>
        /// Builds three lines: the injector title, TankSize seconds shown as a time span for 45 L,
        /// and EtalonTime divided by 45 for 1 L; 5400 s gives 120 s, shown as 00:02:00.
        /// </summary>
        private void UpdateTooltip() {
            try {
                if (InjectorModel != null) {
                    _etalonTimeTooltip = () => $"{InjectorModel.Title}\r\n"
                                               + $"45 L - {TimeSpan.FromSeconds(InjectorModel.TankSize)}\r\n"
                                               + $"1 L - {TimeSpan.FromSeconds(Convert.ToInt32(EtalonTime.TotalSeconds / 45d))} ";
                    OnPropertyChanged(() => EtalonTimeTooltip);
                }
            } catch (Exception e) {
                LogService.WriteErrorLog(e);
            }
        }

        /// <summary>
        /// Reads GasTankEtalonTime from the working-time block as whole seconds.
        /// </summary>
        public TimeSpan EtalonTime {
            get {
                var result = EcuParameterServiceExtensions.Parameter(WorkingTimes, "GasTankEtalonTime");
                return TimeSpan.FromSeconds(result.Value);
            }
            set {
                // минимальное значение 00:01:00
                if (value.TotalSeconds < 60) {
                    // A 30-second value is raised to 60 before it is compared or stored.
                    value = TimeSpan.FromSeconds(60);
                }
                // A value differing only in fractions of a second is ignored, since only whole
                // seconds are compared and stored.
                if (EcuParameterServiceExtensions.Parameter(WorkingTimes, "GasTankEtalonTime").Value != (int)value.TotalSeconds) {
                    EcuParameterServiceExtensions.Parameter(WorkingTimes, "GasTankEtalonTime").Value = (int)value.TotalSeconds;
                    OnPropertyChanged(() => EtalonTime);
                    // Storing the value locally asks the user to send it to the ECU through the
                    // command, but only when the step is idle and an ECU can be queried.
                    if (ResetEtalonTimeCommand.CanExecute((int)value.TotalSeconds)) {
                        ResetEtalonTimeCommand.Execute((int)value.TotalSeconds);
                    }
                }
            }
        }

        private bool ResetEtalonTimeCommandCanExecute(object arg) {
            return !IsBusy && EcuControlService.CanQuery;
        }

        /// <summary>
        /// A positive int asks to set that etalon time; anything else becomes 0 and asks to reset
        /// it.
        /// </summary>
        private async void ResetEtalonTimeCommandExecute(object obj) {
            var value = obj as int? ?? 0;

            try {
                // A Negative answer returns early, but the finally block still runs, so the value
                // is zeroed, re-read and IsBusy cleared in that case too.
                if (await NotificationService.ShowAskMessage((value > 0 ? Strings.SetEtalonTimeQuastion : Strings.ResetEtalonTimeQuastion), Strings.EtalonTime, MessageDialogStyle.AffirmativeAndNegative) == MessageDialogResult.Negative) {
                    return;
                }

                IsBusy = true;
                // Errors from the ask dialog or the ECU call are logged and shown as a message,
                // not rethrown.
                EcuControlService.ResetEtalonTime(value);
            } catch (Exception e) {
                LogService.WriteErrorLog(e);
                NotificationService.ShowMessage(Strings.UnableToSetEtalonTime);
            } finally {
                try {
                    // Zeroed before the re-read, so a failed read, whose exception is ignored,
                    // leaves 0 instead of the old value.
                    EcuParameterServiceExtensions.Parameter(WorkingTimes, "GasTankEtalonTime").Value = 0;
                    // Обновление всех параметров
                    GetParameters((byte)EcuCommand.ReadParametersC6, WorkingTimes, new byte[] { 1 });
                    OnPropertyChanged(string.Empty);
                    OnPropertyChanged(() => EtalonTime);
                } catch (Exception) { /* ignore */ }
                // Cleared after the refresh whatever the result, so the command can run again.
                IsBusy = false;
            }
        }

        public ICommand ResetEtalonTimeCommand { get; }

        public List<IEcuParameter> InjectionModel { get; set; }

        public List<IEcuParameter> FuelChangeModel { get; set; }

        public List<IEcuParameter> SensorsModel { get; set; }

        /// <summary>
        /// Filled once in the constructor from the C6 definitions and later refreshed in place by
        /// GetParameters.
        /// </summary>
        public IList<IEcuParameter> WorkingTimes { get; }

        protected override void OnDiagnosticElapsed() {
        }

        /// <summary>
        /// Reads blocks A, B and C, then resolves the selected injector, engine and gas type,
        /// checks the injector settings, prepares sensitivity and gas tank controls, starts
        /// editing, refreshes every binding and finally updates the level gauge and tooltip.
        /// </summary>
        protected override void OnInitialize() {
            try {
                // One read per block: a read fills only the parameters of its command (offline,
                // those of the first parameter's command).
                foreach (var command in new[] { EcuCommand.ReadParametersA, EcuCommand.ReadParametersB, EcuCommand.ReadParametersC }) {
                    // Each block is read with only its own parameters, grouped by their command
                    // byte.
                    GetParameters((byte)command, Model.Where(x => x.Command == (byte)command).ToList());
                }
            } catch (Exception e) {
                // A read failure aborts initialization and is rethrown wrapped with the original
                // as the inner exception.
                throw new Exception("Unable to load configuration data from ECU", e);
            }
            // The id getters run here and may append Other placeholders for ids the catalogs lack.
            _injectorModel = Injectors.FirstOrDefault(x => x.Id == InjectorId);
            _engineTypeModel = EngineTypes.FirstOrDefault(x => x.Id == EngineTypeId);
            _gasTypeModel = GasTypes.FirstOrDefault(x => x.Id == GasTypeId);
            ValidateInjectorSettings();
            UpdateInjectorsControls(false);
            FilterSensitivityList();
            IsCheckedGasTankButton = IsEnabledGasTankButton;
            // The field is set directly so the LevelGaugeType setter does not reload catalog
            // levels over the values just read.
            _levelGaugeType = LevelGaugeTypes.FirstOrDefault(x => x.Id == LevelGaugeId);
            BeginEdit();
            OnPropertyChanged(string.Empty);
            // updateLevels false keeps the ECU's levels and only sets the edit rights and flag
            // notifications.
            OnLevelGaugeChanged(false);
            UpdateTooltip();
        }

        protected override void OnDeinitialize() {
            WarnUser = false;
            base.OnDeinitialize();
        }

        /// <summary>
        /// Every new connection repeats the full initialization, including the ECU reads.
        /// </summary>
        protected override void OnConnected() {
            OnInitialize();
        }

        protected override void OnDisconnected() {
            WarnUser = false;
            base.OnDisconnected();
        }

        /// <summary>
        /// Uses the injection step title for the dialog; any answer other than Affirmative counts
        /// as a cancel.
        /// </summary>
        private async Task<bool> IsCanceledAskAsync(string question) {
            return (await NotificationService.ShowAskMessage(question, Strings.InjectionStep, MessageDialogStyle.AffirmativeAndNegative)) != MessageDialogResult.Affirmative;
        }
    }
}
