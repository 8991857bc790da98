/*
 * Builds a snapshot of the installation settings for a report page, all inside the constructor. It
 * walks through several ECU command groups in turn. For each group it takes the parameter list
 * from the parameter service and passes it to GetParameters, which goes to the live control
 * service when CanQuery is true and to the driver profile service otherwise. It then copies
 * selected values into public fields as display strings, numbers, or entries picked from
 * ParameterTypeService lists. The same Model list is reused for every group, so each group's
 * lookups must finish before the next group replaces its contents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aura.Comm.Models.ECU;
using Aura.Core.Common;
using Aura.Core.Common.Interfaces;
using Aura.Core.Converter;
using Aura.Core.Extensions;
using Aura.Core.Models;
using Aura.Core.Services;
using Aura.Installation.ViewModels.Steps;


namespace Aura.Installation.Models
{
    /// <summary>
    /// The constructor is the only code in this class that assigns the public fields, so the values
    /// reflect the ECU or profile state at construction time.
    /// </summary>
    public class ReportPageModel
    {
        public ReportPageModel(Core.Services.IEcuParameterService ecuParameterService,
            Core.Services.IEcuControlService ecuControlService)
        {
            var converter = new StringFormatConverter();
            EcuParameterService = ecuParameterService;
            EcuControlService = ecuControlService;
            // _model must exist before the first Model assignment, because the setter clears and
            // refills this list instead of replacing it.
            _model = new List<IEcuParameter>();
            Model = EcuParameterService.GetCommandParameters((EcuCommand)0x08).ToList();
            // The key lookups that follow run after GetParameters has handed this list to the
            // control or profile service, so they see whatever that call left in the parameter
            // objects.
            GetParameters(0x08, Model);
            GasTypes = ParameterTypeService.GasTypes;
            var gasTypeModel = Model.FirstOrDefault(x => x.Key == "gas_type");
            _gasTypeModel = GasTypes.FirstOrDefault(x => x.IsActive);
            // Only this Id match is kept, since it overwrites the active-entry pick on the
            // previous line. The result is null when no gas type has the stored Id.
            _gasTypeModel = GasTypes.FirstOrDefault(x => x.Id == gasTypeModel.Value);


            // Injectors is a deferred Select, so every enumeration builds fresh
            // GasInjectorTypeViewModel objects. Injector is therefore not reference-equal to the
            // items produced by a later enumeration.
            Injectors = ParameterTypeService.Injectors.Select(x => new GasInjectorTypeViewModel(x));
            var injectorModel = Model.FirstOrDefault(x => x.Key == "valve_type");
            Injector = Injectors.FirstOrDefault();
            Injector = Injectors.FirstOrDefault(x => x.Id == injectorModel.Value);

            var injectorModelCount = Model.FirstOrDefault(x => x.Key == "valve_quantity");

            InjectorCount = injectorModelCount.Value;

            var valveImpulsTime = Model.FirstOrDefault(x => x.Key == "valve_min_impuls_time");

            // StringFormatConverter.Convert returns object, so each converted parameter is cast to
            // string for display.
            ValveMinImpulsTime = (string)converter.Convert(valveImpulsTime);

            var reducerPressure = Model.FirstOrDefault(x => x.Key == "vaporizer_pressure");

            ReductorPressure = (string)converter.Convert(reducerPressure);

            EngineTypes = ParameterTypeService.EngineTypes;
            var engineModel = Model.FirstOrDefault(x => x.Key == "engine_type");
            EngineType = EngineTypes.FirstOrDefault(x => x.IsActive);
            EngineType = EngineTypes.FirstOrDefault(x => x.Id == engineModel.Value);

            var startStop = Model.FirstOrDefault(x => x.Key == "injcheckboxes");

            // A missing injcheckboxes parameter reads as OFF. When it is present, Convert.ToByte
            // throws OverflowException for values outside 0 to 255, and IsBitSet(1) on the byte
            // chooses ON or OFF.
            if(startStop != null)
            {
                bool status  = Convert.ToByte(startStop.Value).IsBitSet(1);
                StartStop = status ? "ON" : "OFF";
            }
            else
            {
                StartStop = "OFF";
            }

            ExtraImpuls = ParameterTypeService.ExtraImpulsTypes;
            var extraImpulsModel = Model.FirstOrDefault(x => x.Key == "extra_impuls");
            // When extra_impuls is absent, the first entry is used. When it is present but no
            // entry has a matching Value, the field becomes null.
            ExtraImpulsType = extraImpulsModel != null ? ExtraImpuls.FirstOrDefault(x => x.Value == extraImpulsModel.Value) : ExtraImpuls.FirstOrDefault();

            ExtraInfluences = ParameterTypeService.ExtraInfluenceTypes;
            var extraInfluenceModel = Model.FirstOrDefault(x => x.Key == "extra_influence");
            ExtraInfluenceType = extraInfluenceModel != null ? ExtraInfluences.FirstOrDefault(x => x.Value == extraInfluenceModel.Value) : ExtraInfluences.FirstOrDefault();

            // After this assignment the 0x08 parameters are gone from Model, so every 0x08 lookup
            // has to stay above this line.
            Model = EcuParameterService.GetCommandParameters((EcuCommand)0x09).ToList();
            GetParameters(0x09, Model);

            var tempRducer1 = Model.FirstOrDefault(x => x.Key == "p2g_vaporizer_temp_over");

            // ValueDivided is used here rather than the raw Value, giving a decimal.
            ReductorTemp1 = tempRducer1.ValueDivided;

            var diffPressure1 = Model.FirstOrDefault(x => x.Key == "p2g_differential_pressure_over");

            DiffPressure1 = (string)converter.Convert(diffPressure1);

            var rpm = Model.FirstOrDefault(x => x.Key == "p2g_rpm_over");

            Rpm = rpm.Value;

            ConditionDelayTimes = ParameterTypeService.ConditionDelayTime;
            var conditionDelayTimeModel = Model.FirstOrDefault(x => x.Key == "condition_delay_time");
            // The ?? falls back to the first delay entry when no entry has the stored Value.
            ConditionDelayTm = ConditionDelayTimes.FirstOrDefault(x => x.Value == conditionDelayTimeModel.Value) ?? ConditionDelayTimes.FirstOrDefault();


            DelayTimesAfterReductor = ParameterTypeService.DelayTimesAfterReductor;
            var delayTyimesAfterModel = Model.FirstOrDefault(x => x.Key == "delaytimeafterreducer");
            DelayTimeAfterReductor = DelayTimesAfterReductor.FirstOrDefault(x => x.Value == delayTyimesAfterModel.Value) ?? DelayTimesAfterReductor.FirstOrDefault(); 

            FuelOverlapCounter = ParameterTypeService.FuelOverlapCounter;

            var fuelOverlapModel = Model.FirstOrDefault(x => x.Key == "fueloverlap");
            // Only the low four bits count. For example, a raw value of 0x35 (53) gives 53 & 15 =
            // 5, which is then matched against the counter entries by Value.
            var endedValue = (int)fuelOverlapModel.Value & 15;

            FuelOverlapCount = FuelOverlapCounter.FirstOrDefault(x => x.Value == endedValue) ?? FuelOverlapCounter.FirstOrDefault();

            var switchOverTime = Model.FirstOrDefault(x => x.Key == "Switch_Over_Time");

            SwitchOverTime = switchOverTime.ValueDivided;

            // Uses the same ON/OFF pattern as injcheckboxes, applied to the fuelheckbox key,
            // including the byte-range limit of Convert.ToByte.
            var gasLeackage = Model.FirstOrDefault(x => x.Key == "fuelheckbox");
            if (gasLeackage != null)
            {
                bool status = Convert.ToByte(gasLeackage.Value).IsBitSet(1);
                GasLeakage = status ? "ON" : "OFF";
            }
            else
            {
                GasLeakage = "OFF";
            }

            var tempRducer2 = Model.FirstOrDefault(x => x.Key == "g2p_vaporizer_temp_under");

            ReductorTemp2 = tempRducer2.ValueDivided;

            var diffPressure2 = Model.FirstOrDefault(x => x.Key == "g2p_differential_pressure_under");

            DiffPressure2 = (string)converter.Convert(diffPressure2);

            var reducer_Wait_Time = Model.FirstOrDefault(x => x.Key == "Reducer_Wait_Time");

            ReducerWaitTime = (string)converter.Convert(reducer_Wait_Time);

            var diffPressure3 = Model.FirstOrDefault(x => x.Key == "g2p_differential_pressure_over");

            DiffPressure3 = (string)converter.Convert(diffPressure3);

            var fuelTemp = Model.FirstOrDefault(x => x.Key == "low_gas_temp");

            // The raw value carries an offset of 128. A raw value of 148 gives 20, and a raw value
            // of 100 gives -28.
            LowGasTemp = fuelTemp.Value - 128;

            var highLoadConditionType = Model.FirstOrDefault(x => x.Key == "high_load_condition_type");

            // Only a value of exactly 1 selects the g2p2g rpm pair. Any other value fills the four
            // enrichment fields instead, and the unused set keeps its default 0 or null.
            IsFirstTab = highLoadConditionType.Value == 1;

            if(IsFirstTab)
            {
                var rpmG1 =  Model.FirstOrDefault(x => x.Key == "g2p2g_rpm_over");

                RpmOver = rpmG1.Value;

                var rmpG2 =  Model.FirstOrDefault(x => x.Key == "g2p2g_rpm_under");

                RpmUnder =rmpG2.Value;

            }
            else
            {
                var enrich1Rpm = Model.FirstOrDefault(x => x.Key == "fuel_enrich_rpm_over");

                Enrich1Rpm = enrich1Rpm.Value;

                var enrich2Rpm = Model.FirstOrDefault(x => x.Key == "fuel_enrich_rmp_under");

                // Enrich2Rpm takes the divided value, while Enrich1Rpm above takes the raw Value.
                Enrich2Rpm = enrich2Rpm.ValueDivided;

                var enrichPulse = Model.FirstOrDefault(x => x.Key == "fuel_enrich_pulse_over_ms");

                EnrichPulse = (string)converter.Convert(enrichPulse);

                var enrichAddition = Model.FirstOrDefault(x => x.Key == "fuel_enrich_addition_time_us");

                EnrichAddition = (string)converter.Convert(enrichAddition);
            }

            // The 0x0A group holds the level sensor, signal wire, rpm and lambda/map settings read
            // below.
            Model = EcuParameterService.GetCommandParameters((EcuCommand)0x0A).ToList();
            GetParameters(0x0A, Model);

            // WorkingTimes only receives the parameter list here. It is filled through
            // GetParameters, with payload byte 1, only inside the Id 5 branch, so in other cases
            // its values are whatever the parameter service returned.
            WorkingTimes = EcuParameterService.GetCommandParameters((EcuCommand)0x12).ToList();
            LevelGaugeTypes = ParameterTypeService.GasLevelSensorTypes;

            var levelSensorTypeModel = Model.FirstOrDefault(x => x.Key == "level_sensor_type");

            LevelGaugeType = LevelGaugeTypes.FirstOrDefault(x => x.Id == levelSensorTypeModel.Value);

            // The ?. operator keeps a null LevelGaugeType out of the Id 5 branch and sends it to
            // the sensor-bit branch.
            if (LevelGaugeType?.Id == 5)
            {
                GetParameters(0x12, WorkingTimes, (byte) 1);

                var etalonTm = TimeSpan.FromSeconds(WorkingTimes.Parameter("GasTankEtalonTime").Value);

                // The %h, %m and %s custom TimeSpan specifiers print the hour, minute and second
                // components. For example, 3725 seconds prints "1h 2min 5s", and whole days are
                // not shown, so 90000 seconds prints "1h 0min 0s".
                EtalonTime = String.Format("{0:%h}h {0:%m}min {0:%s}s", etalonTm);

                var курентTm = TimeSpan.FromSeconds(WorkingTimes.Parameter("GasTankCurrentTime").Value);

                CurrentTime = String.Format("{0:%h}h {0:%m}min {0:%s}s", курентTm);

            }
            else
            {
                var gasLevelSensorParam = Model.FirstOrDefault(x => x.Key == "gas_level_sensor_param");

                if (gasLevelSensorParam != null)
                {
                    // If gas_level_sensor_param is missing, SensorParam keeps its default of 0, so
                    // no bit is set in the checks below.
                    SensorParam = gasLevelSensorParam.Value;
                }

                // The byte cast keeps the low eight bits. IsReverse is YES when bit 1 is clear,
                // which is the inverse of the IsLowOh test below.
                if (!((byte)SensorParam).IsBitSet(1))
                {
                    IsReverse = "YES";
                }
                else
                {
                    IsReverse = "NO";
                }

                if (((byte)SensorParam).IsBitSet(0))
                {
                    IsLowOh = "YES";
                }
                else
                {
                    IsLowOh = "NO";
                }
            }

            SignalWireTypes = ParameterTypeService.SignalWireTypes;
            var signalWireModel = Model.FirstOrDefault(x => x.Key == "signal_wire");
            // Falls back to the first signal wire type only when the parameter is missing. A
            // present but unmatched Id gives null.
            SignalWireType = signalWireModel != null ? SignalWireTypes.FirstOrDefault(x => x.Id == signalWireModel.Value) : SignalWireTypes.FirstOrDefault();

            var sensitivity = Model.FirstOrDefault(x => x.Key == "rpm_sensitivity");

            Sensitivity = (string)converter.Convert(sensitivity);

            RpmDivisors = ParameterTypeService.RpmDivisorTypes;
            var rmpDivisorModel = Model.FirstOrDefault(x => x.Key == "rpm_divisor");
            // Uses the same missing-versus-unmatched fallback as the signal wire, here for the rpm
            // divisor.
            RpmDivisorType = rmpDivisorModel != null ? RpmDivisors.FirstOrDefault(x => x.Id == rmpDivisorModel.Value) : RpmDivisors.FirstOrDefault();

            LambdaTypes = ParameterTypeService.LambdaTypes;
            var lambdaTypeModel = Model.FirstOrDefault(x => x.Key == "lambda_type");
            LambdaType = lambdaTypeModel != null ? LambdaTypes.FirstOrDefault(x => x.Id == lambdaTypeModel.Value) : LambdaTypes.FirstOrDefault();

            MapTypes = ParameterTypeService.MapTypes;
            var mapTypeModel = Model.FirstOrDefault(x => x.Key == "map_type");
            MapType = mapTypeModel != null ? MapTypes.FirstOrDefault(x => x.Id == mapTypeModel.Value) : MapTypes.FirstOrDefault();

            // The 0xC3 group supplies the calibration averages. AddDifferentialParameter then
            // appends a computed diffpress entry, which is why diffpress can be looked up below.
            Model = EcuParameterService.GetCommandParameters((EcuCommand)0xC3).ToList();
            GetParameters(0xC3, Model);
            AddDifferentialParameter(Model);
            // If any conversion throws, the remaining Calib fields stay null and construction
            // still completes.
            try
            {
                CalibPetrolTime = (string) converter.Convert(Model.FirstOrDefault(x => x.Key == "fuelavg"));

                CalibGasTime = (string)converter.Convert(Model.FirstOrDefault(x => x.Key == "gasavg"));

                CalibRPM = (string)converter.Convert(Model.FirstOrDefault(x => x.Key == "rpm"));

                CalibDiffPressure = (string)converter.Convert(Model.FirstOrDefault(x => x.Key == "diffpress"));

                CalibPressCol = (string)converter.Convert(Model.FirstOrDefault(x => x.Key == "presscol"));

                CalibVoltage = (string)converter.Convert(Model.FirstOrDefault(x => x.Key == "volt"));

                CalibPressVap = (string)converter.Convert(Model.FirstOrDefault(x => x.Key == "pressvap"));

                CalibVapTemp = (string)converter.Convert(Model.FirstOrDefault(x => x.Key == "tempvap"));

                CalibGasTemp = (string)converter.Convert(Model.FirstOrDefault(x => x.Key == "tempgas"));
            }
            catch{}
        }

        /// <summary>
        /// The constructor uses this service to obtain the parameter list for each command group.
        /// </summary>
        protected IEcuParameterService EcuParameterService { get; }

        public IEcuControlService EcuControlService { get; }


        private List<IEcuParameter> _model;

        /// <summary>
        /// The setter ignores null and keeps the current contents. Otherwise it copies the items
        /// into the same list instance, so any reference to Model taken earlier sees the new
        /// group's parameters.
        /// </summary>
        public IList<IEcuParameter> Model
        {
            get { return _model; }
            set
            {
                if (value != null)
                {
                    _model.Clear();
                    _model.AddRange(value);
                }
            }
        }

        /// <summary>
        /// Exposes the gas type picked in the constructor from the stored gas_type Id. It may be
        /// null when no GasTypes entry matches.
        /// </summary>
        public GasType GasType
        {
            get { return _gasTypeModel; }
            set
            {
                _gasTypeModel = value;
            }
        }

        private GasType _gasTypeModel;

        public IEnumerable<GasType> GasTypes { get; }

        public GasInjectorTypeViewModel Injector;

        public long InjectorCount;

        public string ValveMinImpulsTime;

        public string ReductorPressure;

        public EngineType EngineType;

        public IEnumerable<GasInjectorTypeViewModel> Injectors { get; }

        public IEnumerable<EngineType> EngineTypes { get; }

        public string StartStop;

        public ExtraImpulsType ExtraImpulsType;

        public IEnumerable<ExtraImpulsType> ExtraImpuls { get; }

        public ExtraInfluenceType ExtraInfluenceType;

        public IEnumerable<ExtraInfluenceType> ExtraInfluences { get; }

        public string CalibPetrolTime;

        public string CalibGasTime;

        public string CalibRPM;

        public string CalibDiffPressure;

        public string CalibPressCol;

        public string CalibVoltage;

        public string CalibPressVap;

        public string CalibVapTemp;

        public string CalibGasTemp;

        public MapType MapType;

        public IEnumerable<MapType> MapTypes { get; }

        public LambdaType LambdaType;

        public IEnumerable<LambdaType> LambdaTypes { get; }

        public RpmDivisorType RpmDivisorType;

        public string Sensitivity;

        public IEnumerable<RpmDivisorType> RpmDivisors { get; }
        
        public SignalWireType SignalWireType;

        public string IsReverse;

        public string IsLowOh;

        public IEnumerable<SignalWireType> SignalWireTypes { get; }

        public long SensorParam;

        public IList<IEcuParameter> WorkingTimes  { get; }

        public string CurrentTime;

        public string EtalonTime;

        public GasLevelSensorType LevelGaugeType;

        public IEnumerable<GasLevelSensorType> LevelGaugeTypes { get; }

        public IEnumerable<FuelOverlapCounter> FuelOverlapCounter { get; }

        public IEnumerable<DelayTimesAfterReductor> DelayTimesAfterReductor { get; }

        public IEnumerable<ConditionDelayTime> ConditionDelayTimes { get; }

        public string EnrichAddition;

        public string EnrichPulse;

        public decimal Enrich1Rpm;

        public decimal Enrich2Rpm;

        public bool IsFirstTab;

        public long RpmOver;

        public long RpmUnder;

        public decimal LowGasTemp;

        public string DiffPressure3;

        public string ReducerWaitTime;

        public string DiffPressure2;

        public decimal ReductorTemp2;

        public string GasLeakage;

        public decimal SwitchOverTime;

        public FuelOverlapCounter FuelOverlapCount;

        public DelayTimesAfterReductor DelayTimeAfterReductor;

        public ConditionDelayTime ConditionDelayTm;

        public long Rpm;

        public string DiffPressure1;

        public decimal ReductorTemp1;



        /// <summary>
        /// This is the single entry point for loading values into a parameter list. With a live
        /// connection (CanQuery), the command byte and optional payload go to the control service.
        /// Otherwise the payload is dropped and the profile service loads the list.
        /// </summary>
        protected void GetParameters(byte command, IList<IEcuParameter> model, params byte[] payload)
        {
            if (EcuControlService.CanQuery)
            {
                EcuControlService.GetCommandParameters(command, model, payload);
            }
            else
            {
                DriverProfileService.LoadProfileParameters(model);
            }
        }

        /// <summary>
        /// Appends a synthetic diffpress parameter equal to vaporizer pressure minus collector
        /// pressure, but only when both source parameters exist in the list. If either is missing,
        /// nothing is added and the later diffpress lookup finds no parameter.
        /// </summary>
        private void AddDifferentialParameter(IList<IEcuParameter> parameters)
        {
            var vapParameter = parameters.FirstOrDefault(x => x.Key == "pressvap");
            var colParameter = parameters.FirstOrDefault(x => x.Key == "presscol");
            if (vapParameter != null && colParameter != null)
            {
                // The ValueDivided value is computed directly from the two divided values. For
                // example, with pressvap at 2.40 and presscol at 1.10, diffpress is 1.30. Id -100
                // sets it apart from the ids of parameters returned by the service.
                var diffParameter = new EcuParameter
                {
                    Key = "diffpress",
                    Id = -100,
                    Title = "label.diffpress",
                    StringFormat = "N2",
                    Divider = 1000,
                    ValueDivided = vapParameter.ValueDivided - colParameter.ValueDivided
                };
                parameters.Add(diffParameter);
            }
        }
    }
}
