/*
 * Maps C# property names to fixed dotted key strings for the installation user interface. Each
 * static read-only property passes its own literal key to the inherited _ method and returns
 * whatever that call gives back. Nothing is stored in this class, so every read of a property
 * calls _ again. Callers reach the values through the class name without creating an instance. The
 * key string, not the property name, is what ties a property to its entry, so renaming a property
 * leaves the lookup untouched, while editing a key changes which entry is fetched.
 */
using Aura.Core.Models;
namespace Aura.Installation.Resources {
/// <summary>
/// With no access modifier, this top-level class is internal, so only code in this assembly can
/// read these properties. It declares no fields, constructors or instance members. _ is called
/// unqualified and is not declared here, and the class is not partial, so _ comes from
/// TranslationResource. Every property below has the same shape: a getter with a single return of _
/// applied to a string literal.
/// </summary>
class Strings : TranslationResource {
/// <summary>
/// The menu.* keys group entries for the main menu, as in menu.file, menu.loadconfig and
/// menu.saveconfig just below; menu.window appears much further down. A new menu entry follows the
/// same pattern: add a static getter here and add a matching key to whatever data _ reads.
/// </summary>
public static string FileMenu { get { return _("menu.file");}}
public static string LoadConfigMenu { get { return _("menu.loadconfig");}}
public static string SaveConfigMenu { get { return _("menu.saveconfig");}}
public static string LoadTemplateConfigMenu { get { return _("menu.loadtemplateconfig");}}
public static string OpenContainingFolderMenu { get { return _("menu.opencontainingfolder");}}
/// <summary>
/// The tooltip.* keys begin here and recur throughout the class. Each one pairs with a visible
/// title or label property under a separate key, so the tooltip text and the caption for the same
/// control can be changed independently.
/// </summary>
public static string InstallationTooltip { get { return _("tooltip.installation");}}
public static string DriverProfileTooltip { get { return _("tooltip.driverprofile");}}
public static string SaveConfigTooltip { get { return _("tooltip.saveconfig");}}
public static string LoadTemplateConfigTooltip { get { return _("tooltip.loadtemplateconfig");}}
public static string LoadConfigTooltip { get { return _("tooltip.loadconfig");}}
public static string GaugesTooltip { get { return _("tooltip.gauges");}}
/// <summary>
/// This key, title.driverprofile, is the same literal that DriverProfileTitle passes a few lines
/// below. Both properties therefore pass an identical argument to _, and changing that single entry
/// affects both of them.
/// </summary>
public static string DriverProfile { get { return _("title.driverprofile");}}
/// <summary>
/// CancelTitle passes title.cancel while Cancel passes text.cancel. These are two separate keys, so
/// the two properties can yield different results even though their names share a stem.
/// </summary>
public static string CancelTitle { get { return _("title.cancel");}}
public static string Gauges { get { return _("title.gauges");}}
/// <summary>
/// ReadFaultsTitle and ReadFaults differ only in prefix, title.readfaults against label.readfaults.
/// Each key is passed whole, so they are distinct entries.
/// </summary>
public static string ReadFaultsTitle { get { return _("title.readfaults");}}
public static string Installation { get { return _("title.installation");}}
public static string ReadFaults { get { return _("label.readfaults");}}
public static string Cancel { get { return _("text.cancel");}}
/// <summary>
/// Shares the literal title.driverprofile with DriverProfile. Renaming either property has no
/// effect on lookup; the two stay bound to one entry until one of the keys is edited.
/// </summary>
public static string DriverProfileTitle { get { return _("title.driverprofile");}}
public static string SwitchModeTooltip { get { return _("tooltip.switchmode");}}
public static string Automatic { get { return _("title.automatic");}}
public static string Petrol { get { return _("title.petrol");}}
public static string Gas { get { return _("title.gas");}}
public static string Save { get { return _("title.save");}}
public static string DriverInformation { get { return _("title.driverinformation");}}
public static string VehicleInformation { get { return _("title.vehicleinformation");}}
public static string ServiceData { get { return _("title.servicedata");}}
public static string Report { get { return _("label.report");}}
public static string Faults { get { return _("title.faults");}}
public static string MapCalibration { get { return _("title.mapcalibration");}}
public static string InjectionStep { get { return _("title.injectionstep");}}
public static string FuelChangeStep { get { return _("title.fuelchangestep");}}
public static string SensorsStep { get { return _("title.sensorsstep");}}
public static string AutoCalibrationStep { get { return _("title.autocalibrationstep");}}
public static string DetailCalibrationStep { get { return _("title.detailcalibrationstep");}}
public static string DiagnosticErrorStep { get { return _("title.diagnosticerrorstep");}}
public static string Diagnostic { get { return _("title.diagnostic");}}
public static string CorrectionStep { get { return _("title.correctionstep");}}
/// <summary>
/// The property is named AdapationTtile as written, but the key is title.adaptation. Callers must
/// use the property name as spelled, while the key is what reaches _.
/// </summary>
public static string AdapationTtile { get { return _("title.adaptation");}}
/// <summary>
/// The group box titles from here down to HighRpmGroupTitle all use keys of the form
/// title.&lt;name&gt;groupbox, which keeps them grouped by key prefix and suffix.
/// </summary>
public static string RpmGroupTitle { get { return _("title.rpmgroupbox");}}
/// <summary>
/// This property is declared as object rather than string, although it returns the same call to _
/// as its neighbours. A caller that needs a string must convert the value itself, whereas data
/// binding or string formatting can take the object directly.
/// </summary>
public static object LevelGroupTitle { get { return _("title.levelgroupbox");}}
public static string LambdaGroupTitle { get { return _("title.lambdagroupbox");}}
public static string MapGroupTitle { get { return _("title.mapgroupbox");}}
public static string P2GGroupTitle { get { return _("title.p2ggroupbox");}}
public static string G2PGroupTitle { get { return _("title.g2pgroupbox");}}
public static string HighRpmGroupTitle { get { return _("title.highrpmgroupbox");}}
public static string LineCalibration { get { return _("title.linecalibration");}}
public static string MultiplierCalibration { get { return _("title.multipliercalibration");}}
public static string CalibrationStrategy { get { return _("title.calibrationstrategy");}}
/// <summary>
/// OnlyLine, LinePlusMap and OnlyMap supply three separate keys for the options of the calibration
/// strategy choice titled just above. Each is looked up on its own, so the option captions are
/// independent entries.
/// </summary>
public static string OnlyLine { get { return _("title.onlyline");}}
public static string LinePlusMap { get { return _("title.lineplusmap");}}
public static string OnlyMap { get { return _("title.onlymap");}}
public static string FuelGasChart { get { return _("title.fuelgaschart");}}
public static string TemperatureStep { get { return _("title.temperaturestep");}}
public static string PressureStep { get { return _("title.pressurestep");}}
public static string VoltageStep { get { return _("title.voltagestep");}}
public static string Start { get { return _("label.start");}}
public static string Wizard { get { return _("title.wizard");}}
public static string Automated { get { return _("title.automated");}}
public static string Stop { get { return _("label.stop");}}
public static string SaveChanges { get { return _("label.savechanges");}}
public static string CalibrationResults { get { return _("label.calibrationresults");}}
public static string PetrolPoints { get { return _("label.petrolpoints");}}
public static string OnGasPoints { get { return _("label.ongaspoints");}}
public static string ExistingCurve { get { return _("label.existingcurve");}}
public static string ChangedCurve { get { return _("label.changedcurve");}}
public static string ChangeMode { get { return _("title.changemode");}}
public static string GasPetrolLegend { get { return _("title.gaspetrollegend");}}
public static string PetrolManifoldLegend { get { return _("title.petrolmanifoldlegend");}}
/// <summary>
/// The driver information fields start here, using label.* keys whose names match the property
/// names in lowercase, as in Firstname to label.firstname.
/// </summary>
public static string Firstname { get { return _("label.firstname");}}
public static string Lastname { get { return _("label.lastname");}}
public static string Phone { get { return _("label.phone");}}
public static string Email { get { return _("label.email");}}
public static string Make { get { return _("label.make");}}
public static string Model { get { return _("label.model");}}
/// <summary>
/// Holesizemm, Powerkw and, further down, FuelMileagekm and GasMileagekm carry their unit in the
/// property name. The keys keep the same suffix, label.holesizemm for example, so any unit shown to
/// the user comes from the entry behind the key.
/// </summary>
public static string Holesizemm { get { return _("label.holesizemm");}}
public static string Powerkw { get { return _("label.powerkw");}}
public static string Year { get { return _("label.year");}}
public static string VehicleNumber { get { return _("label.vehiclenumber");}}
public static string Comment { get { return _("label.comment");}}
public static string InstallationDate { get { return _("label.installationdate");}}
public static string FuelMileagekm { get { return _("label.fuelmileagekm");}}
public static string ModificationDate { get { return _("label.modificationdate");}}
public static string GasMileagekm { get { return _("label.gasmileagekm");}}
public static string Inspectiontime { get { return _("label.inspectiontime");}}
public static string GasSupplyOnOff { get { return _("label.gassupplyonoff");}}
/// <summary>
/// This property is also typed object, like LevelGroupTitle. The value comes from the same kind of
/// call to _, but callers that assign it to a string-typed member need an explicit conversion.
/// </summary>
public static object Modification { get { return _("label.modification");}}
public static string GasType { get { return _("label.gastype");}}
public static string InjectorsType { get { return _("label.injectorstype");}}
public static string InjectorCount { get { return _("label.injectorcount");}}
/// <summary>
/// Here the key does not follow the property name: ReductorPressure passes
/// label.reductorpressensor. A search by property name will not find the key, so search by the
/// literal when tracing an entry.
/// </summary>
public static string ReductorPressure { get { return _("label.reductorpressensor");}}
public static string EngineType { get { return _("label.enginetype");}}
public static string Divisor { get { return _("label.divisor");}}
public static string Sensitivity { get { return _("label.sensitivity");}}
/// <summary>
/// Rpm passes label.rpmsensor, not label.rpm. The key text is the only link to the entry, so
/// renaming Rpm to match the key is safe, but editing the key is not unless the data changes too.
/// </summary>
public static string Rpm { get { return _("label.rpmsensor");}}
public static string Type { get { return _("label.type");}}
public static string LambdaType { get { return _("label.lambdatype");}}
public static string MapType { get { return _("label.maptype");}}
/// <summary>
/// The Gt and Lt pairs, ReductorTempGt/ReductorTempLt and DiffPressGt/DiffPressLt, each have their
/// own key with a gt or lt suffix. DiffPressGt1 adds a further distinct key ending in 1, so three
/// separate DiffPressGt-style entries exist.
/// </summary>
public static string ReductorTempGt { get { return _("label.reductortempgt");}}
public static string DiffPressGt { get { return _("label.diffpressgt");}}
public static string DiffPressGt1 { get { return _("label.diffpressgt1");}}
public static string RpmGt { get { return _("label.rpmgt");}}
public static string ReductorTempLt { get { return _("label.reductortemplt");}}
public static string DiffPressLt { get { return _("label.diffpresslt");}}
/// <summary>
/// The property name mentions GroupTitle, but the key uses the label.* prefix with a g2p2ggroupbox
/// suffix. The other group box titles use title.*, so this entry sits apart when keys are sorted by
/// prefix.
/// </summary>
public static string Gas2P2GasGroupTitle { get { return _("label.g2p2ggroupbox");}}
/// <summary>
/// RpmOver (label.rpmover) and RPMOver further down (title.rpmover) differ only in letter case. C#
/// treats them as two members, and their keys differ by prefix, so they fetch different entries.
/// </summary>
public static string RpmOver { get { return _("label.rpmover");}}
public static string RpmUnder { get { return _("label.rpmunder");}}
public static string FuelEnrichment { get { return _("label.fuelenrichment");}}
public static string RpmThreshold { get { return _("label.rpmthreshold");}}
public static string PulseThreshold { get { return _("label.pulsethreshold");}}
/// <summary>
/// PetrolAddition is bound to label.additiontime, and Tilt and Move below are bound to
/// label.tiltpercentage and label.movems. The property names leave out the trailing part of each
/// key.
/// </summary>
public static string PetrolAddition { get { return _("label.additiontime");}}
public static string CutoffGroup { get { return _("title.cutoffgroupbox");}}
public static string Cycles { get { return _("label.cycles");}}
public static string GasOut { get { return _("label.gasout");}}
public static string Reverse { get { return _("label.reverse");}}
public static string Lowohm { get { return _("label.lowohm");}}
public static string Tilt { get { return _("label.tiltpercentage");}}
/// <summary>
/// Move passes label.movems, the same literal that Control passes near the end of the class. Both
/// properties give the result of one lookup key.
/// </summary>
public static string Move { get { return _("label.movems");}}
public static string Position { get { return _("label.position");}}
public static string ChangeControl { get { return _("label.changecontrol");}}
public static string ViewChanges { get { return _("label.viewchanges");}}
public static string ClearFuelPoints { get { return _("label.clearfuelpoints");}}
public static string ClearGasPoints { get { return _("label.cleargaspoints");}}
public static string WriteSelected { get { return _("text.writeselected");}}
public static string ModelCurve { get { return _("label.modelcurve");}}
public static string EtalonTime { get { return _("label.etalontime");}}
public static string CurrentTime { get { return _("label.currenttime");}}
public static string Mileage { get { return _("label.mileage");}}
/// <summary>
/// The text.* keys from here onward are mostly full-sentence messages such as errors, validation
/// failures and confirmation questions, rather than short captions.
/// </summary>
public static string UnableToSaveProfile { get { return _("text.unabletosaveprofile");}}
public static string UnableToLoadProfile { get { return _("text.unabletoloadprofile");}}
public static string ValidateMake { get { return _("text.validatemake");}}
public static string ValidateMakeModel { get { return _("text.validatemakemodel");}}
public static string ValidateYear { get { return _("text.validateyear");}}
public static string UnableViewMap { get { return _("text.unableviewmap");}}
public static string ParametersNotSet { get { return _("text.parametersnotset");}}
public static string ConnectionLost { get { return _("text.connectionlost");}}
public static string WritingParameters { get { return _("text.writingparameters");}}
public static string UnableToWriteParameters { get { return _("text.unablewriteparameters");}}
public static string ChooseCalibrationStrategy { get { return _("text.choosecalibrationstrategy");}}
public static string CalibrationRemindTooltip { get { return _("text.calibrationremind");}}
public static string WriteParameters { get { return _("text.writeparameters");}}
public static string CancelParameters { get { return _("text.cancelwriteparameters");}}
public static string UnableToSwitchMode { get { return _("text.unableswitchmode");}}
public static string ValidationError { get { return _("text.validationerror");}}
public static string CheckEverything { get { return _("text.checkeverything");}}
public static string UnableGetCalibrationResult { get { return _("text.unablegetcalibrationresult");}}
public static string UnableToInitializeView { get { return _("text.unableinitview");}}
public static string SaveChangesQuestion { get { return _("text.savechangesquestion");}}
public static string ValidateVehicleNumber { get { return _("text.validatevehiclenumber");}}
public static string UnableClearPoints { get { return _("text.unableclearpoints");}}
public static string EnterVehicleNumber { get { return _("text.entervehiclenumber");}}
/// <summary>
/// The property name VehicleNumbetWasNotWritten is used as written by callers; its key is
/// text.vehiclenumbernotwritten. Renaming the property requires updating every caller, but leaves
/// the key unchanged.
/// </summary>
public static string VehicleNumbetWasNotWritten { get { return _("text.vehiclenumbernotwritten");}}
public static string DriverProfileNotFound { get { return _("text.driverprofilenotfound");}}
public static string ParameterName { get { return _("text.parametername");}}
public static string Device { get { return _("label.device");}}
public static string UnableToGetEtalonTime { get { return _("text.unablegetetalontime");}}
/// <summary>
/// ResetEtalonTimeQuastion and SetEtalonTimeQuastion keep their names as spelled, while their keys
/// are text.resetetalonquestion and text.setetalonquestion. ResetCurrentTimeQuestion below uses a
/// differently spelled suffix on the property, which again has no effect on the key.
/// </summary>
public static string ResetEtalonTimeQuastion { get { return _("text.resetetalonquestion");}}
public static string SetEtalonTimeQuastion { get { return _("text.setetalonquestion");}}
public static string UnableToSetEtalonTime { get { return _("text.unablesetetalontime");}}
public static string ResetCurrentTimeQuestion { get { return _("text.resetcurrentquestion");}}
public static string UnableToResetCurrentTime { get { return _("text.unableresetcurrenttime");}}
public static string ErrorCode { get { return _("title.errorcode");}}
public static string ChartDiagram { get { return _("title.chartdiagram");}}
public static string OldValue { get { return _("text.oldvalue");}}
public static string SwitchInjector { get { return _("tooltip.injectorswitch");}}
public static string InspectiontimeTooltip { get { return _("tooltip.inspectiontimetooltip");}}
public static string ClearFuelPointsQuestion { get { return _("text.clearfuelpointsquestion");}}
public static string ClearElementErrorsQuestion { get { return _("text.clearelementerrors");}}
public static string ClearGasPointsQuestion { get { return _("text.cleargaspointsquestion");}}
/// <summary>
/// Default, Current, Ok and Value are short text.* entries. Value is bound to text.parametervalue,
/// while ValueLabel further down is bound to the separate key text.value.
/// </summary>
public static string Default { get { return _("text.default");}}
public static string Current { get { return _("text.current");}}
public static string Ok { get { return _("text.ok");}}
public static string Value { get { return _("text.parametervalue");}}
public static string Modifying { get { return _("text.changingvalue");}}
/// <summary>
/// The two numbered auto-calibration step titles use keys that end in the same digit as the
/// property, title.autocalibrationstep1 and title.autocalibrationstep2. Both are separate from
/// AutoCalibrationStep, which uses the key without a digit.
/// </summary>
public static string AutoCalibrationStep1 { get { return _("title.autocalibrationstep1");}}
public static string AutoCalibrationStep2 { get { return _("title.autocalibrationstep2");}}
public static string ClearPoints { get { return _("text.clearpoints");}}
public static string TiltUp { get { return _("text.tiltup");}}
public static string TiltDown { get { return _("text.tiltdown");}}
public static string MoveUp { get { return _("text.moveup");}}
public static string MoveDown { get { return _("text.movedown");}}
public static string MoveLeft { get { return _("text.moveleft");}}
public static string MoveRight { get { return _("text.moveright");}}
public static string InjectorsGroupBox { get { return _("text.injectorsgroupbox");}}
public static string ReductorGroupBox { get { return _("text.reductorgroupbox");}}
public static string EngineTypeGroupBox { get { return _("text.enginetypegroupbox");}}
public static string PleaseSelectPoint { get { return _("text.pleaseselectpoint");}}
public static string DriverProfileSearching { get { return _("text.driverprofilesearch");}}
public static string LoadingDriverProfile { get { return _("text.driverprofileloading");}}
public static string LoadingCalibrationResults { get { return _("text.loadingcalibrationresults");}}
public static string DriverProfileSaving { get { return _("text.savingdriverprofile");}}
public static string UnableToCancel { get { return _("text.unabletocancel");}}
public static string CancelChanges { get { return _("text.cancelchanges");}}
public static string SettingVehicleInformation { get { return _("text.settingvehicleinfo");}}
public static string NoFaultsFound { get { return _("text.nofaultsfound");}}
public static string GreaterThan { get { return _("text.greaterthan");}}
/// <summary>
/// LevelGauge1 through LevelGauge5 map one to one onto label.levelgauge1 through label.levelgauge5.
/// Adding a sixth gauge label means adding both a property and a matching key, because no indexed
/// access exists here.
/// </summary>
public static string LevelGauge1 { get { return _("label.levelgauge1");}}
public static string LevelGauge2 { get { return _("label.levelgauge2");}}
public static string LevelGauge3 { get { return _("label.levelgauge3");}}
public static string LevelGauge4 { get { return _("label.levelgauge4");}}
public static string LevelGauge5 { get { return _("label.levelgauge5");}}
public static string MultiplierLine { get { return _("title.multiplierline");}}
public static string UpdateInjectorParameters { get { return _("label.updateinjectordata");}}
public static string InvalidAuraVersion { get { return _("text.invalidauraversion");}}
public static string ProposeModel { get { return _("label.proposemodel");}}
public static string ProposeModelTooltip { get { return _("tooltip.proposemodel");}}
public static string AllOnOff { get { return _("label.allonoff");}}
public static string ChangeMethod { get { return _("label.changemethod");}}
public static string SwitchToMap { get { return _("label.switchtomap");}}
public static string SwitchToLine { get { return _("label.switchtoline");}}
public static string SwitchToMultiplier { get { return _("label.switchtomultiplier");}}
public static string Max { get { return _("label.max");}}
public static string AskXaxisChange { get { return _("label.askxaxischange");}}
public static string FuelMs { get { return _("label.fuelms");}}
public static string AskRecalculateRPMColumns { get { return _("label.askrecalculaterpm");}}
public static string AskRecalculateTimeColumns { get { return _("label.askrecalculatetime");}}
public static string AskForReset { get { return _("text.asktoreset");}}
public static string VoltageInfluence { get { return _("label.voltageinfluence");}}
public static string TiltRight { get { return _("label.tiltright");}}
/// <summary>
/// Reset passes title.reset, while ResetLabel further down passes label.reset. These are two
/// different entries with related names.
/// </summary>
public static string Reset { get { return _("title.reset");}}
public static string TiltLeft { get { return _("label.tiltleft");}}
public static string SupportTemp { get { return _("label.supporttemperature");}}
public static string SupportPress { get { return _("label.supportpressure");}}
public static string AskChangeMethod { get { return _("text.askchangemethod");}}
public static string TempGasPetrolLegend { get { return _("title.tempgaspetrollegend");}}
public static string TempPetrolManifoldLegend { get { return _("title.temppetrolmanifoldlegend");}}
public static string GasMs { get { return _("label.gasms");}}
public static string MapCellEditWindow { get { return _("title.mapcelleditwindow");}}
public static string AskRecalculateSupportPressure { get { return _("text.askrecalculatesupportpress");}}
public static string Total { get { return _("text.total");}}
public static string MinInjectionTime { get { return _("title.mininjectiontime");}}
public static string MinTime { get { return _("label.mintime");}}
public static string SwitchOverTime { get { return _("label.switchovertime");}}
public static string RecordPoints { get { return _("label.recordpoints");}}
public static string MapChangeAbsolute { get { return _("label.mapchangeabsolute");}}
public static string MapChangeLinear { get { return _("label.mapchangelinear");}}
public static string MapChangePercentage { get { return _("label.mapchangepercentage");}}
public static string ReducerWaitTime { get { return _("label.reducerwaittime");}}
public static string Injection { get { return _("label.injection");}}
public static string Correction { get { return _("label.correction");}}
public static string DriverProfileLoading { get { return _("text.loadingdriverprofile");}}
public static string Settings { get { return _("title.settings");}}
public static string TestPult { get { return _("title.testpult");}}
public static string GetLog { get { return _("title.getlog");}}
/// <summary>
/// Starting with GetLog and continuing through UnknownError, the title.* keys cover diagnostic
/// actions and fault names, each with its own entry.
/// </summary>
public static string BeepErr { get { return _("title.beeperr");}}
public static string ClearErr { get { return _("title.clearerr");}}
public static string Code { get { return _("title.code");}}
public static string Description { get { return _("title.description");}}
public static string State { get { return _("title.state");}}
public static string Count { get { return _("title.count");}}
public static string ActionTitle { get { return _("title.action");}}
public static string ControlLimits { get { return _("title.controllimits");}}
public static string GasLeakage { get { return _("title.gasleakage");}}
public static string Eeprom { get { return _("title.eeprom");}}
public static string MapConnection { get { return _("title.mapconnection");}}
public static string PultConnection { get { return _("title.pultconnection");}}
public static string LowDiffPressure { get { return _("title.lowdiffpressure");}}
public static string LowReducerTemp { get { return _("title.lowreducertemp");}}
/// <summary>
/// RPMOver passes title.rpmover, unlike RpmOver, which passes label.rpmover. Callers must use the
/// exact case of the member they mean, because the compiler resolves the two names separately.
/// </summary>
public static string RPMOver { get { return _("title.rpmover");}}
public static string BadConditions2Gas { get { return _("title.badconditions2gas");}}
public static string GasOffPermanently { get { return _("title.gasoffpermanently");}}
public static string LowVoltage { get { return _("title.lowvoltage");}}
public static string HighReducerPressure { get { return _("title.highreducerpressure");}}
public static string ServiceTimeSoon { get { return _("title.servicetimesoon");}}
public static string LowGasTemperature { get { return _("title.lowgastemperature");}}
public static string UnknownError { get { return _("title.unknownerror");}}
public static string NotAvailableInThisFW { get { return _("text.notavailableinthisfw");}}
public static string Temperature { get { return _("title.temperature");}}
public static string Bar { get { return _("label.bar");}}
public static string Celcius { get { return _("title.celcius");}}
public static string Styx { get { return _("label.styx");}}
public static string Errors { get { return _("label.errors");}}
public static string ServiceInfo { get { return _("label.serviceinfo");}}
public static string OnPetrol { get { return _("label.onpetrol");}}
public static string OnGas { get { return _("label.ongas");}}
public static string ServiceTime { get { return _("title.servicetime");}}
public static string GasOnOff { get { return _("label.gasonoff");}}
public static string Car { get { return _("label.car");}}
public static string Years { get { return _("label.years");}}
public static string Date { get { return _("label.date");}}
public static string Owner { get { return _("label.owner");}}
public static string Installer { get { return _("label.installer");}}
public static string SelectUser { get { return _("label.selectuser");}}
public static string Company { get { return _("label.company");}}
/// <summary>
/// The service information labels above and the user selection strings around here mix label.*,
/// title.* and text.* prefixes. The prefix is part of the key, so moving an entry to another prefix
/// requires editing both the literal here and the data.
/// </summary>
public static string Information { get { return _("title.information");}}
public static string CreateUsersText { get { return _("text.createusers");}}
public static string TimeLeft { get { return _("label.timeleft");}}
public static string SetTime { get { return _("label.settime");}}
public static string SetOFF { get { return _("label.setoff");}}
public static string AskForSetOFFTime { get { return _("title.askforsetofftime");}}
public static string GasOnOffCheckBox { get { return _("tooltip.gasonoffcheckbox");}}
public static string CheckEngineIconToolTip { get { return _("tooltip.checkengineicon");}}
public static string NeedCorrectionIconToolTip { get { return _("tooltip.needcorrectionicon");}}
public static string NewerFirmWareIconToolTip { get { return _("tooltip.newfirmwareicon");}}
public static string FirmwareBootloaderTooltip { get { return _("tooltip.firmwareandbootloader");}}
public static string DeviceUniqIDTooltip { get { return _("tooltip.deviceuniqid");}}
public static string MapIDTooltip { get { return _("tooltip.mapid");}}
public static string PultIDTooltip { get { return _("tooltip.pultid");}}
public static string SetOFFLeftTimeTooltip { get { return _("tooltip.setoffbutton");}}
public static string SelectUserTooltip { get { return _("tooltip.selectuser");}}
public static string ReportInformationTooltip { get { return _("tooltip.reportprofile");}}
public static string MinTimeMsTooltip { get { return _("tooltip.injectormintime");}}
public static string SupportPressureTooltip { get { return _("tooltip.supportpressure");}}
public static string SwitchOverTimeTooltip { get { return _("tooltip.switchovertime");}}
public static string ReducerWaitTimeTooltip { get { return _("tooltip.reducerwaittime");}}
public static string SensitivityTooltip { get { return _("tooltip.sensitivity");}}
public static string RecordPointsTooltip { get { return _("tooltip.recordpoints");}}
public static string SupportTemperatureTooltip { get { return _("tooltip.supporttemperature");}}
public static string GoToPetrolFirst { get { return _("text.gotopetrolfirst");}}
public static string SwitchToMapToolTip { get { return _("tooltip.switchtomap");}}
/// <summary>
/// LabelUppercaseCorrection passes label.ucorrection. Several later keys also start with label.u
/// followed by the name, such as label.ustability, label.umethod and label.uadaptationtime. The
/// property names drop that letter.
/// </summary>
public static string LabelUppercaseCorrection { get { return _("label.ucorrection");}}
public static string TableLabel { get { return _("label.table");}}
public static string ClearErrorToolTip { get { return _("tooltip.clearerr");}}
public static string SetTimeToolTip { get { return _("tooltip.settime");}}
public static string SensitivityCalculation { get { return _("text.sensitivitycalculation");}}
public static string SensitivityFailed { get { return _("text.unabletocalcsensitivity");}}
public static string SensitivityCalcFinished { get { return _("text.sensitivitycalcfinished");}}
public static string CalcMinSensitivity { get { return _("text.calcminsensitivity");}}
public static string CalcMaxSensitivity { get { return _("text.calcmaxsensitivity");}}
public static string AutoSensitivityCalcToolTip { get { return _("tooltip.autosensitivitycalc");}}
public static string LowGasTemp { get { return _("label.lowgastemp");}}
public static string LowGasTempToolTip { get { return _("tooltip.lowgastemp");}}
public static string ReductorTempLtToolTip { get { return _("tooltip.reductortemplt");}}
public static string DiffPressLtToolTip { get { return _("tooltip.diffpresslt");}}
public static string DiffPressGtToolTip { get { return _("tooltip.diffpressgt");}}
public static string AskResetLine { get { return _("text.askresetline");}}
/// <summary>
/// ExtraInjectionGroupBox is bound to text.extraimpuls, and SingalWire and Time below are bound to
/// label.signalwire and label.extratime. These keys and property names differ in wording and
/// spelling, so search by the literal when tracing the entry behind a property.
/// </summary>
public static string ExtraInjectionGroupBox { get { return _("text.extraimpuls");}}
public static string SingalWire { get { return _("label.signalwire");}}
public static string Time { get { return _("label.extratime");}}
public static string Influence { get { return _("label.influence");}}
public static string RPMGroupTooltip { get { return _("tooltip.rpmgroup");}}
public static string ReverseTooltip { get { return _("tooltip.reversecheckbox");}}
public static string LowOhmTooltip { get { return _("tooltip.lowohmcheckbox");}}
public static string ReserveTypeTooltip { get { return _("tooltip.reservetype");}}
public static string SoftwareTypeTooltip { get { return _("tooltip.softwaretype");}}
public static string ResetActionsTooltip { get { return _("tooltip.resetactions");}}
public static string ResetActionsTitle { get { return _("text.resetactions");}}
/// <summary>
/// The key here uses the message.* prefix, the only property in the class with that prefix.
/// ResetActionsTitle just above uses text.resetactions, so the title and the question are separate
/// entries.
/// </summary>
public static string ResetActionsQuestion { get { return _("message.resetactions");}}
public static string ConditionDelayTime { get { return _("label.conditiondelaytime");}}
/// <summary>
/// ResetTemperaturesTable, ResetPressuresTable, ResetMapTable and ResetCurve are bound to tooltip.*
/// keys even though their names do not end in Tooltip, so they carry tooltip entries.
/// </summary>
public static string ResetTemperaturesTable { get { return _("tooltip.resettemperature");}}
public static string ResetPressuresTable { get { return _("tooltip.resetpressure");}}
public static string ResetMapTable { get { return _("tooltip.resetmap");}}
public static string ResetCurve { get { return _("tooltip.resetcurve");}}
public static string StartStopLabel { get { return _("label.startstop");}}
public static string StartStopToolTip { get { return _("tooltip.startstop");}}
public static string EngineLoadStepTooltip { get { return _("tooltip.engineloadstep");}}
public static string StartCalibrationTooltip { get { return _("tooltip.startcalibration");}}
public static string StopCalibrationTooltip { get { return _("tooltip.stopcalibration");}}
public static string CalibrationResultsTooltip { get { return _("tooltip.calibrationresults");}}
public static string NoRPMLabel { get { return _("label.norpm");}}
public static string FreezeFrameLabel { get { return _("label.freezeframe");}}
public static string NameLabel { get { return _("label.name");}}
public static string ValueLabel { get { return _("text.value");}}
public static string ElValveLabel { get { return _("label.elvalve");}}
public static string ElValveTooltip { get { return _("tooltip.elvalve");}}
public static string LabelFrameFreeze { get { return _("label.framefreeze");}}
public static string TimeOnPetrolGas { get { return _("label.timeonpetrolgas");}}
public static string EmergencyModeLabel { get { return _("label.emergencymode");}}
public static string LeftText { get { return _("text.left");}}
public static string TempLabel { get { return _("label.temp");}}
public static string ResetLabel { get { return _("label.reset");}}
public static string LeftCounterTooltip { get { return _("tooltip.counterleft");}}
public static string ResetCounterTooltip { get { return _("tooltip.resetcounter");}}
public static string EmergencyReducerTempTooltip { get { return _("tooltip.emerencyreducertemp");}}
/// <summary>
/// OldValueUpper passes text.oldvalueUpper, which has an uppercase letter, whereas
/// ParameterNameUpper and ModifyingUpper pass all-lowercase keys. The literal reaches _ exactly as
/// typed, letter case included.
/// </summary>
public static string OldValueUpper { get { return _("text.oldvalueUpper");}}
public static string ParameterNameUpper { get { return _("text.parameternameupper");}}
public static string ModifyingUpper { get { return _("text.modifyingupper");}}
public static string GasLeakageCheck { get { return _("text.gasleakagecheck");}}
public static string DelayTimeAfterReductor { get { return _("text.delaytimeafterreducer");}}
public static string GasLeakageCheckTooltip { get { return _("tooltip.gasleakagecheck");}}
public static string DelayTimeAfterReductorTooltip { get { return _("tooltip.delaytimeafterreducer");}}
public static string ConditionDelayTimeTooltip { get { return _("tooltip.conditiondelaytime");}}
public static string FuelOverlap { get { return _("label.fueloverlap");}}
public static string FuelOverlapTooltip { get { return _("tooltip.fueloverlap");}}
/// <summary>
/// Control passes label.movems, the same literal that Move passes. Both properties yield the result
/// of one key, so changing that entry changes the text behind both names.
/// </summary>
public static string Control { get { return _("label.movems");}}
public static string Lean { get { return _("label.lean");}}
public static string Rich { get { return _("label.rich");}}
public static string View { get { return _("label.view");}}
/// <summary>
/// CharP and CharG are the only properties that use the char.* prefix, with keys char.p and char.g.
/// They are still fetched through the same call to _ as every other entry.
/// </summary>
public static string CharP { get { return _("char.p");}}
public static string CharG { get { return _("char.g");}}
public static string Stability { get { return _("label.ustability");}}
public static string ReductorTemp { get { return _("label.reductortemp");}}
public static string CollectDelay { get { return _("label.collectdelay");}}
public static string ModelMapSettingsTitle { get { return _("title.modelmapsettings");}}
public static string ModelPointsCollTitle { get { return _("title.modelpointscollection");}}
public static string CollectAvgAcc { get { return _("label.collectavgacc");}}
public static string PetrolCTime { get { return _("label.petrolctime");}}
public static string GasCTime { get { return _("label.gasctime");}}
public static string MapAdaptationTitle { get { return _("title.mapadaptation");}}
/// <summary>
/// Method, AdaptationTime, OffsetPercentage, TolerancePercentage and MaxCorrectionPercentage are
/// bound to label.u* keys. The Percentage part of the property names does not appear in the keys.
/// </summary>
public static string Method { get { return _("label.umethod");}}
public static string AdaptationTime { get { return _("label.uadaptationtime");}}
public static string OffsetPercentage { get { return _("label.uoffset");}}
public static string TolerancePercentage { get { return _("label.utolerance");}}
public static string MaxCorrectionPercentage { get { return _("label.umaxcorrection");}}
public static string AskclearPoints { get { return _("text.asktoclearpoints");}}
public static string TurboTitle { get { return _("label.turbo");}}
public static string ValvetronicTitle { get { return _("label.valvetronic");}}
public static string MazdaTitle { get { return _("label.mazda");}}
public static string LambdaTitle { get { return _("label.lambda");}}
/// <summary>
/// LevelSensorTypteTitle keeps its name as spelled, and its key is label.levensensortype. Both
/// spellings must stay as they are unless callers and data are changed together.
/// </summary>
public static string LevelSensorTypteTitle { get { return _("label.levensensortype");}}
public static string AskChangeAdaptMethod { get { return _("text.asktochangeadaptmethod");}}
public static string AskToSetZero { get { return _("text.asktosetzero");}}
public static string LabelUBar { get { return _("label.ubar");}}
public static string HeaderWarningTooltip { get { return _("tooltip.adaptheaderwarning");}}
public static string AdaptyivityMethodTooltip { get { return _("tooltip.adaptivitymethod");}}
public static string AdaptPetrolTimeButtonTooltip { get { return _("tooltip.adaptpetroltimebutton");}}
public static string AdaptGasTimeButtonTooltip { get { return _("tooltip.adaptgastimebutton");}}
public static string AdaptDeviationTimeButtonTooltip { get { return _("tooltip.adaptdeviationtimebutton");}}
public static string TableValuesControlTooltip { get { return _("tooltip.tablevaluescontrol");}}
public static string ClearCorrTableTooltip { get { return _("tooltip.clearcorrectiontable");}}
public static string CorrCellsToZeroTooltip { get { return _("tooltip.correctioncellstozero");}}
public static string LockCorrCellsToolTip { get { return _("tooltip.lockcorrectioncells");}}
public static string UnlockCorrCellsToolTip { get { return _("tooltip.unlockcorrectioncells");}}
public static string Window { get { return _("menu.window");}}
public static string Documentation { get { return _("title.documentation");}}
/// <summary>
/// UpdateFirmware passes title.uupdatefirmware, a key with a doubled u after the dot. The string is
/// passed unchanged, so the data entry must carry exactly this key.
/// </summary>
public static string UpdateFirmware { get { return _("title.uupdatefirmware");}}
public static string AskToChangeGasType { get { return _("text.changegastype");}}
public static string AskToChangeInjector { get { return _("text.askchangeinjector");}}
public static string BarRpmTitle { get { return _("label.barrpm");}}
public static string PetrolMapAutoLock { get { return _("label.petrolmapautolock");}}
public static string AdaptationType { get { return _("label.adaptationtype");}}
public static string AdvancedSettings { get { return _("label.advancedsettings");}}
/// <summary>
/// The AdaptProgress* properties give status texts for the adaptation progress display, each under
/// its own label.* key: label.stopped, label.collectingpetrolmap, label.averagingpetrolmap and
/// label.adaptationinprogress.
/// </summary>
public static string AdaptProgressStopped { get { return _("label.stopped");}}
public static string AdaptProgressCollectingMap { get { return _("label.collectingpetrolmap");}}
public static string AdaptProgressAveragingMap { get { return _("label.averagingpetrolmap");}}
public static string AdaptProgressInProgress { get { return _("label.adaptationinprogress");}}
public static string CollectedPoints { get { return _("label.collectedpoints");}}
public static string Status { get { return _("label.status");}}
/// <summary>
/// The Tooltip* properties from here to TooltipMaxCorrection put the word first in the name, unlike
/// most tooltip properties above. Their keys all begin tooltip.settings, apart from TooltipDivisor,
/// which uses tooltip.divisor.
/// </summary>
public static string TooltipReducertemp { get { return _("tooltip.settingsreducertemp");}}
public static string TooltipStabilityTime { get { return _("tooltip.settingsstabilitytime");}}
public static string TooltipCollectDelay { get { return _("tooltip.settingscollectdelay");}}
public static string TooltipAvgAcc { get { return _("tooltip.settingscollectavgacc");}}
public static string TooltipMapPetrolTime { get { return _("tooltip.settingsmappetroltime");}}
public static string TooltipMapGasTime { get { return _("tooltip.settingsmapgastime");}}
public static string TooltipSettingsRpmOver { get { return _("tooltip.settingsrpmover");}}
public static string TooltipSettingsRpmUnder { get { return _("tooltip.settingsrpmunder");}}
public static string TooltipAdaptPetrolTime { get { return _("tooltip.settingsadaptpetroltime");}}
public static string TooltipAdaptGasTime { get { return _("tooltip.settingsadaptgastime");}}
public static string TooltipAdaptationType { get { return _("tooltip.settingsadapttype");}}
public static string TooltipAdaptationTime { get { return _("tooltip.settingsadapttime");}}
public static string TooltipPetrolMapAutoLock { get { return _("tooltip.settingspetrolmaplock");}}
public static string TooltipSettingsOffset { get { return _("tooltip.settingsoffset");}}
public static string TooltipSettingsTolerance { get { return _("tooltip.settingstolerance");}}
public static string TooltipMaxCorrection { get { return _("tooltip.settingsmaxcorrection");}}
public static string TooltipDivisor { get { return _("tooltip.divisor");}}
public static string Close { get { return _("label.close");}}
public static string ErrorOnLoadingReport { get { return _("label.reporterror");}}
public static string AskDisableAdaptation { get { return _("label.askdisableadaptation");}}
/// <summary>
/// AdaptationInProgress passes title.adaptationinprogress, while AdaptProgressInProgress above
/// passes label.adaptationinprogress. These are separate keys that share a suffix.
/// </summary>
public static string AdaptationInProgress { get { return _("title.adaptationinprogress");}}
public static string FailedToStopAdaptation { get { return _("label.failedtostopadaptation");}}
public static string ErrorTitle { get { return _("title.error");}}
public static string Other { get { return _("label.other");}}
public static string TooltipG2P2G { get { return _("tooltip.g2p2gradiobutton");}}
public static string TooltipFuelEnrichment { get { return _("tooltip.fuelenrichradiobutton");}}
/// <summary>
/// The key prefix here is tootip., as written, and the same prefix appears on the error tooltip
/// properties a few lines below. Each literal is passed to _ unchanged, so these entries are looked
/// up under tootip.* and not tooltip.*.
/// </summary>
public static string TooltipGasTankButton { get { return _("tootip.gastankbutton");}}
/// <summary>
/// The five error titles starting here each pair with a tooltip property below under a parallel key
/// with the same suffix, such as title.highdevicetemp with tootip.highdevicetemp.
/// </summary>
public static string HighDeviceTempError { get { return _("title.highdevicetemp");}}
public static string MapReducerPressError { get { return _("title.mapreducerpress");}}
public static string MapCollectorPressError { get { return _("title.mapcollectorpress");}}
public static string MapReducerTempError { get { return _("title.mapreducertemp");}}
public static string MapGasTempError { get { return _("title.mapgastemp");}}
public static string HighDeviceTempErrorTooltip { get { return _("tootip.highdevicetemp");}}
public static string MapReducerPressErrorTooltip { get { return _("tootip.mapreducerpress");}}
public static string MapCollectorPressErrorTooltip { get { return _("tootip.mapcollectorpress");}}
public static string MapReducerTempErrorTooltip { get { return _("tootip.mapreducertemp");}}
public static string MapGasTempErrorTooltip { get { return _("tootip.mapgastemp");}}
public static string FullGroupPair { get { return _("label.fullgrouppair");}}
public static string FullGroupPairTooltip { get { return _("tooltip.fullgrouppair");}}
public static string InjectionTypeTooltip { get { return _("tooltip.injectiontype");}}
/// <summary>
/// The three axis titles pass title.petrolpulsewidth, title.gaspulsewidth and
/// title.manifoldpressurebar. Their property names say Axis, but the keys describe the measured
/// quantity and, for the manifold axis, its unit.
/// </summary>
public static string PetrolAxisTitle { get { return _("title.petrolpulsewidth");}}
public static string GasAxisTitle { get { return _("title.gaspulsewidth");}}
public static string ManifoldAxisTitle { get { return _("title.manifoldpressurebar");}}
}}
