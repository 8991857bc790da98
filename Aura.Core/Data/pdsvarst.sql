-- pdsvarst.sql: readable source of pdsvarst.db, the reference database that ships beside AURA.exe.
--
--   sqlite3 pdsvarst.db < pdsvarst.sql
--
-- Tables (exactly as sqlite-net-pcl 1.11 CreateTable<T>() creates them, so the program's own
-- CreateTable calls find every column and change nothing):
--   AppSetting    Aura.Core.Models.AppSetting               settings read through AppSettings.GetValue
--   EcuParameter  Aura.Comm.Models.ECU.EcuParameter         the parameter blocks of the ECU commands
--   DataType      Aura.Comm.Models.Commands.DataType        per command: first function version / last one
--   Translation   (read by TranslationResource)             empty: a key without text shows the key
--   Document      Aura.Documentation.Models.Document        documentation screen: documents, links, FAQ
--   GasInjector, MapTable, MapTableColumns, MapTableRows, CorrectionTable (Aura.Core.Models)
--                 the injector catalogue with its maps and temperature corrections
--   GasType, EngineType, ExtraImpulsType, ExtraInfluenceType, InjectionTypes, ConditionDelayTime,
--   DelayTimesAfterReductor, FuelOverlapCounter, GasLevelSensorType, SignalWireType,
--   RpmDivisorType, MapType, RpmSensitivityTable (Aura.Core.Models)
--                 the choices of the configuration and sensors steps (ParameterTypeService)
--
-- EcuParameter: a reply to command C is a payload laid out by the rows of C, each value at
-- "Index" with Size bytes (1, 2 or 4), big-endian (EcuResponse.GetValue). Writes (SetParameters)
-- send the rows of C in Index order. Rows of a paged command (0x13, 0x14, 0x1B, 0x21) are read and
-- written 16 at a time in Id order with a page/row byte 1..16; their Index is relative to the page.
-- Value is the default value (DriverProfileService.LoadDefaultParameters copies it), Divider 0 means
-- no scaling (ValueDivided = Value / Divider), Title/Group are translation keys.

-- ---------------------------------------------------------------------------------------------
-- Tables
-- ---------------------------------------------------------------------------------------------

CREATE TABLE "AppSetting" (
"Key" varchar primary key not null ,
"Value" varchar );

CREATE TABLE "EcuParameter" (
"Id" integer primary key autoincrement not null ,
"Command" integer ,
"Index" integer ,
"Size" integer ,
"Key" varchar ,
"Value" integer ,
"Divider" float ,
"Minimum" float ,
"Maximum" float ,
"Warning" float ,
"IsExpertMode" integer ,
"Parentid" integer ,
"Payload" integer ,
"Group" varchar ,
"Title" varchar ,
"Type" integer ,
"Icon" varchar ,
"StringFormat" varchar ,
"Tooltip" varchar ,
"FVersion" integer );

CREATE TABLE "DataType" (
"Command" integer ,
"FVersion" integer ,
"SupportedTo" integer );

CREATE TABLE "Translation" (
"Key" varchar ,
"Language" varchar ,
"Text" varchar );

CREATE TABLE "Document" (
"Id" integer primary key autoincrement not null ,
"Order" integer ,
"File" varchar ,
"Image" varchar ,
"Title" varchar ,
"Description" varchar ,
"Type" integer ,
"Language" varchar );

BEGIN TRANSACTION;

-- ---------------------------------------------------------------------------------------------
-- AppSetting: every key read through AppSettings.GetValue
-- ---------------------------------------------------------------------------------------------
INSERT INTO "AppSetting" ("Key", "Value") VALUES
  ('function_version',      '5'),   -- EcuControlService (_dbVersion, IsFunctionVersionLower, GetVehicleInfo)
  ('reset_packet',          'U'),   -- EcuControlService.HardReset: the raw packet flooded to the port
  ('reset_t1',              '4'),   -- FirmwareUpdateViewModel: seconds to switch the ignition off
  ('reset_t2',              '30'),  -- EcuControlService.HardReset: seconds of the reset flood
  ('time_rate_diagnostics', '300'), -- 004 DiagnosticViewModel: poll interval in ms (<= 0 falls back to 300)
  ('available_languages',   'EN');  -- 001 SettingsViewModel: languages separated by ';'

-- ---------------------------------------------------------------------------------------------
-- DataType: read by EcuControlService.EqualFunctionVersion, which gates every Get*Parameters call.
-- One row per command byte the program sends. FVersion 0 / SupportedTo NULL allow the command for
-- every function version; the adaptation commands get FVersion 5 because the code itself reads and
-- writes them only from function version 5 on (AdaptationViewModel.OnInitialize,
-- ModelMapSettingsViewModel.SetTime, StepViewModel.ShowMMSettingsCommandCanExecute).
-- ---------------------------------------------------------------------------------------------
INSERT INTO "DataType" ("Command", "FVersion", "SupportedTo") VALUES
  (0x00, 0, NULL),  -- unique number (EcuConnection.UpdateDeviceInfo)
  (0x01, 0, NULL),  -- serial key check (EcuConnection.ValidateEcu)
  (0x02, 0, NULL),  -- device info (EcuConnection, BootloadControl, HardReset)
  (0x03, 0, NULL),  -- live status block (DiagnosticService, 300 ms)
  (0x04, 0, NULL),  -- working mode read/set
  (0x05, 0, NULL),  -- sensors / gas tank level (006 SensorsStep, AutoCalibrationStep)
  (0x06, 0, NULL),  -- switch gas injectors
  (0x07, 0, NULL),  -- injection sequence (004 SwitchInjectorSequence)
  (0x08, 0, NULL),  -- injection parameters
  (0x09, 0, NULL),  -- fuel change parameters
  (0x0A, 0, NULL),  -- sensor parameters
  (0x0C, 0, NULL),  -- correction line (006 LineCalibrationViewModel)
  (0x0D, 0, NULL),  -- clear petrol points (ClearFuelPoints)
  (0x0E, 0, NULL),  -- clear gas points (ClearGasPoints)
  (0x0F, 0, NULL),  -- temperature correction table
  (0x10, 0, NULL),  -- pressure correction table
  (0x11, 0, NULL),  -- reset defaults / restart device
  (0x12, 0, NULL),  -- working times
  (0x13, 5, NULL),  -- collected petrol points (adaptation, read only from function version 5)
  (0x14, 5, NULL),  -- collected gas points (adaptation, read only from function version 5)
  (0x15, 0, NULL),  -- vehicle number
  (0x17, 0, NULL),  -- function version
  (0x18, 0, NULL),  -- live correction block (DiagnosticService, 300 ms)
  (0x19, 0, NULL),  -- map column headers
  (0x1A, 0, NULL),  -- map row headers
  (0x1B, 0, NULL),  -- map cells (16 pages)
  (0x1C, 0, NULL),  -- correction control
  (0x1D, 0, NULL),  -- valves test (EcuControlService.DoValvesTest)
  (0x1E, 0, NULL),  -- emergency mode (reducer_temperature)
  (0x1F, 5, NULL),  -- adaptation column headers (function version 5)
  (0x20, 5, NULL),  -- adaptation row headers (function version 5)
  (0x21, 5, NULL),  -- adaptation correction table (function version 5)
  (0x22, 5, NULL),  -- adaptation settings (function version 5)
  (0x23, 5, NULL),  -- adaptation progress / status (function version 5)
  (0xB0, 0, NULL),  -- bootloader
  (0xC0, 0, NULL),  -- auto calibration start
  (0xC1, 0, NULL),  -- auto calibration stop
  (0xC2, 0, NULL),  -- auto calibration status
  (0xC3, 0, NULL),  -- auto calibration result
  (0xC4, 0, NULL),  -- idle start result (006 AutoCalibrationStep)
  (0xF1, 0, NULL),  -- diagnostic error codes / clear element errors
  (0xF3, 0, NULL),  -- error status (DiagnosticService, 10 s)
  (0xF4, 0, NULL),  -- error counters
  (0xF5, 0, NULL),  -- error actions / reset actions
  (0xF6, 0, NULL),  -- warnings (AutoCalibrationService.NotifyAbout19StopReason)
  (0xF7, 0, NULL),  -- freeze frame (EcuControlService.GetFrameParameters)
  (0xFA, 0, NULL),  -- remote panel info (GetPultInfo)
  (0xFC, 0, NULL);  -- map sensor info (GetMapInfo)

-- ---------------------------------------------------------------------------------------------
-- EcuParameter
-- Columns: Id, Command, "Index", Size, "Key", Value (default), Divider, Minimum, Maximum, Warning,
--          IsExpertMode, Parentid, Payload, "Group", Title, Type, Icon, StringFormat, Tooltip, FVersion
--
-- Ids are given explicitly and run from 1 without a gap, in the order of this file: a new profile
-- file (DriverProfileService) takes the unit's parameters into an empty table, where sqlite-net
-- numbers them 1, 2, .. and writes these numbers back into the program's parameters. The code
-- relies on: fuel injectors 9..16 and gas injectors 17..24 of 0x03, and valve_type = 26 (the
-- Parentid of the injector catalogue fields). By block: 0x03 1-7 and 9-24, 0x05 8, 0x1C 25,
-- 0x08 26-44, 0x09 45-64, 0x0A 65-77, 0x07 78-85, 0x0F 86-117, 0x10 118-149, 0x12 150-151,
-- 0x18 152-154, 0x1E 155, 0x19 156-171, 0x1A 172-187, 0x1F 188-203, 0x20 204-219, 0x22 220-234,
-- 0x23 235-241, 0xC3 242-249, 0xF3 250-264, 0xF4 265-279, 0xF5 280-294, paged 0x1B 295-550,
-- 0x13 551-806, 0x14 807-1062, 0x21 1063-1318, then 0xF7 1319-1329, 0x0C 1330-1349,
-- 0x0D 1350-1381, 0x0E 1382-1413, 0xC4 1414-1417. Keys repeat only across commands (0x03/0xC3/0xF7 live keys, the
-- error keys of 0xF3/0xF4/0xF5); EcuParametersService[key] returns the lowest Id.
-- ---------------------------------------------------------------------------------------------

-- 0x03 GetStatusData: live status block, payload 48 bytes. Read every 300 ms by 002 DiagnosticService
-- (DiagnosticParameters) and shown by the 004 widgets (DiagnosticBaseViewModel: Type 1 classic
-- gauge, 2 fuel injector, 3 gas injector, other digital gauge). Keys from SetDiagnosticFilter lists,
-- DiagnosticViewModels.Find, ValidateChangeMode, OscillographViewModel axes. rpm is the first and
-- only classic gauge (SensorsStepViewModel auto sensitivity, AutoCalibration gauge). Offsets
-- 0x10-0x2E are the 16 injector timings, read unsigned (EcuResponse.GetValue): fuel injectors
-- Id 9..16 (FuelInjectorViewModel.InjectorNumber = Id - 8), gas injectors Id 17..24 in Index order
-- (injector button n+1, WorkingModeInfo.IsEnabledValve(Id - 17)). Injector keys contain fuel/gas
-- (oscillograph ms axis); Maximum 50 as StopInjectorSequence sets it. Minimum/Maximum of the
-- sensors are the oscillograph axis ranges. Bytes 14-15 are not used (Id 8 is the row of 0x05).
INSERT INTO "EcuParameter" (Id, Command, "Index", Size, "Key", Value, Divider, Minimum, Maximum, Warning, IsExpertMode, Parentid, Payload, "Group", Title, Type, Icon, StringFormat, Tooltip, FVersion) VALUES
  (1 , 0x03, 0 , 2, 'rpm'     , 0, 0   , 0  , 10000, 0, 0, NULL, NULL, 'title.diagnostic', 'title.rpm'     , 1, NULL, 'N0', NULL, 0),
  (2 , 0x03, 2 , 2, 'presscol', 0, 1000, 0  , 4    , 0, 0, NULL, NULL, 'title.diagnostic', 'title.presscol', 0, NULL, 'N2', NULL, 0),
  (3 , 0x03, 4 , 2, 'pressvap', 0, 1000, 0  , 4    , 0, 0, NULL, NULL, 'title.diagnostic', 'title.pressvap', 0, NULL, 'N2', NULL, 0),
  (4 , 0x03, 6 , 2, 'tempgas' , 0, 0   , -50, 110  , 0, 0, NULL, NULL, 'title.diagnostic', 'title.tempgas' , 0, NULL, 'N0', NULL, 0),
  (5 , 0x03, 8 , 2, 'tempvap' , 0, 0   , -50, 110  , 0, 0, NULL, NULL, 'title.diagnostic', 'title.tempvap' , 0, NULL, 'N0', NULL, 0),
  (6 , 0x03, 10, 2, 'volt'    , 0, 100 , 0  , 16   , 0, 0, NULL, NULL, 'title.diagnostic', 'title.volt'    , 0, NULL, 'N2', NULL, 0),
  (7 , 0x03, 12, 2, 'lambda'  , 0, 1000, 0  , 1    , 0, 0, NULL, NULL, 'title.diagnostic', 'title.lambda'  , 0, NULL, 'N2', NULL, 0),
  (9 , 0x03, 16, 2, 'fuel1'   , 0, 100 , 0  , 50   , 0, 0, NULL, NULL, 'title.diagnostic', 'title.fuel1'   , 2, NULL, 'N2', NULL, 0),
  (10, 0x03, 18, 2, 'fuel2'   , 0, 100 , 0  , 50   , 0, 0, NULL, NULL, 'title.diagnostic', 'title.fuel2'   , 2, NULL, 'N2', NULL, 0),
  (11, 0x03, 20, 2, 'fuel3'   , 0, 100 , 0  , 50   , 0, 0, NULL, NULL, 'title.diagnostic', 'title.fuel3'   , 2, NULL, 'N2', NULL, 0),
  (12, 0x03, 22, 2, 'fuel4'   , 0, 100 , 0  , 50   , 0, 0, NULL, NULL, 'title.diagnostic', 'title.fuel4'   , 2, NULL, 'N2', NULL, 0),
  (13, 0x03, 24, 2, 'fuel5'   , 0, 100 , 0  , 50   , 0, 0, NULL, NULL, 'title.diagnostic', 'title.fuel5'   , 2, NULL, 'N2', NULL, 0),
  (14, 0x03, 26, 2, 'fuel6'   , 0, 100 , 0  , 50   , 0, 0, NULL, NULL, 'title.diagnostic', 'title.fuel6'   , 2, NULL, 'N2', NULL, 0),
  (15, 0x03, 28, 2, 'fuel7'   , 0, 100 , 0  , 50   , 0, 0, NULL, NULL, 'title.diagnostic', 'title.fuel7'   , 2, NULL, 'N2', NULL, 0),
  (16, 0x03, 30, 2, 'fuel8'   , 0, 100 , 0  , 50   , 0, 0, NULL, NULL, 'title.diagnostic', 'title.fuel8'   , 2, NULL, 'N2', NULL, 0),
  (17, 0x03, 32, 2, 'gas1'    , 0, 100 , 0  , 50   , 0, 0, NULL, NULL, 'title.diagnostic', 'title.gas1'    , 3, NULL, 'N2', NULL, 0),
  (18, 0x03, 34, 2, 'gas2'    , 0, 100 , 0  , 50   , 0, 0, NULL, NULL, 'title.diagnostic', 'title.gas2'    , 3, NULL, 'N2', NULL, 0),
  (19, 0x03, 36, 2, 'gas3'    , 0, 100 , 0  , 50   , 0, 0, NULL, NULL, 'title.diagnostic', 'title.gas3'    , 3, NULL, 'N2', NULL, 0),
  (20, 0x03, 38, 2, 'gas4'    , 0, 100 , 0  , 50   , 0, 0, NULL, NULL, 'title.diagnostic', 'title.gas4'    , 3, NULL, 'N2', NULL, 0),
  (21, 0x03, 40, 2, 'gas5'    , 0, 100 , 0  , 50   , 0, 0, NULL, NULL, 'title.diagnostic', 'title.gas5'    , 3, NULL, 'N2', NULL, 0),
  (22, 0x03, 42, 2, 'gas6'    , 0, 100 , 0  , 50   , 0, 0, NULL, NULL, 'title.diagnostic', 'title.gas6'    , 3, NULL, 'N2', NULL, 0),
  (23, 0x03, 44, 2, 'gas7'    , 0, 100 , 0  , 50   , 0, 0, NULL, NULL, 'title.diagnostic', 'title.gas7'    , 3, NULL, 'N2', NULL, 0),
  (24, 0x03, 46, 2, 'gas8'    , 0, 100 , 0  , 50   , 0, 0, NULL, NULL, 'title.diagnostic', 'title.gas8'    , 3, NULL, 'N2', NULL, 0);

-- 0x05 Sensors / LiveData: read by 006 SensorsStepViewModel (payload 0x18, or 0x19 from function
-- version 4 with the gas tank button) and, as a whole block, by AutoCalibrationStepViewModel.
-- gastank_level: index 1, u16, Divider 1000, the same definition as the fallback widget that 004
-- DiagnosticBaseViewModel and 006 Configuration/SensorsStep build when the key is missing; the
-- sensor's 0..5 V. Byte 0 is not claimed by any key in the code.
INSERT INTO "EcuParameter" (Id, Command, "Index", Size, "Key", Value, Divider, Minimum, Maximum, Warning, IsExpertMode, Parentid, Payload, "Group", Title, Type, Icon, StringFormat, Tooltip, FVersion) VALUES
  (8, 0x05, 1, 2, 'gastank_level', 0, 1000, 0, 5, 0, 0, NULL, NULL, 'title.diagnostic', 'title.gastanklevel', 0, 'appbar_gas_tank', 'N2', 'tooltip.gastanklevel', 0);

-- 0x1C WriteManagementStateParameters / MapTableCorrectionControl: correction_control (0 Line,
-- 1 CLine, 2 LineMap, 3 CLineMap), Data[0] of GetCorrectionControl. 006 CalibrationSelection-
-- ViewModel, EcuChangesViewModel (command 28).
INSERT INTO "EcuParameter" (Id, Command, "Index", Size, "Key", Value, Divider, Minimum, Maximum, Warning, IsExpertMode, Parentid, Payload, "Group", Title, Type, Icon, StringFormat, Tooltip, FVersion) VALUES
  (25, 0x1C, 0, 1, 'correction_control', 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.calibrationstrategy', 'title.correction_control', 0, NULL, 'N0', NULL, 0);

-- 0x08 StageOneParameters / ReadParametersA / VmapRead / Read_Cilynders_Type / WVaporizer /
-- WriteMixerParameters: injection parameters, payload 28 bytes. Read and written by 006
-- ConfigurationViewModel, CorrectionViewModel (vaporizer_pressure, valve_voltage_influence),
-- AdaptationViewModel (engine_type), ReportPageModel, EcuChangesViewModel, DriverProfileService
-- and EcuControlService.GetInjectorModel (valve_type), 004 UpdateInjectorsControls (valve_quantity).
-- Index 9 is read unsigned: vaporizer_pressure 0.70..2.50 bar with Divider 100 is 70..250.
-- injcheckboxes is byte 27 (GetCommandParameters compares Data[27] & 0x55 with its Maximum, and
-- reports a firmware to update when they differ): it defaults to 0x55.
-- The fields written from the injector catalogue together with valve_type carry Parentid 26
-- (valve_type's Id): EcuChangesViewModel nests them under the valve_type row.
-- valve_quantity defaults to 4 (004 DiagnosticBaseViewModel's initial injector count);
-- vaporizer_pressure to 1.00 bar (the value the code gives gas type 0). GetCommandParameters takes
-- a one-byte 0 (but engine_type, gas_type) as not supported: extra_influence defaults to 10 %, so
-- the configuration step offers the influence once an extra impulse is chosen.
INSERT INTO "EcuParameter" (Id, Command, "Index", Size, "Key", Value, Divider, Minimum, Maximum, Warning, IsExpertMode, Parentid, Payload, "Group", Title, Type, Icon, StringFormat, Tooltip, FVersion) VALUES
  (26, 0x08, 0 , 1, 'valve_type'                 , 0  , 0  , 0, 0 , 0, 0, NULL, NULL, 'title.injectionstep', 'title.valve_type'                 , 0, NULL, 'N0', NULL, 0),
  (27, 0x08, 1 , 1, 'valve_quantity'             , 4  , 0  , 0, 0 , 0, 0, NULL, NULL, 'title.injectionstep', 'title.valve_quantity'             , 0, NULL, 'N0', NULL, 0),
  (28, 0x08, 2 , 1, 'gas_type'                   , 0  , 0  , 0, 0 , 0, 0, NULL, NULL, 'title.injectionstep', 'title.gas_type'                   , 0, NULL, 'N0', NULL, 0),
  (29, 0x08, 3 , 1, 'engine_type'                , 0  , 0  , 0, 0 , 0, 0, NULL, NULL, 'title.injectionstep', 'title.engine_type'                , 0, NULL, 'N0', NULL, 0),
  (30, 0x08, 4 , 2, 'valve_min_impuls_time'      , 0  , 10 , 0, 0 , 0, 0, 26  , NULL, 'title.injectionstep', 'title.valve_min_impuls_time'      , 0, NULL, 'N1', NULL, 0),
  (31, 0x08, 6 , 1, 'extra_impuls'               , 0  , 0  , 0, 0 , 0, 0, NULL, NULL, 'title.injectionstep', 'title.extra_impuls'               , 0, NULL, 'N0', NULL, 0),
  (32, 0x08, 7 , 1, 'extra_influence'            , 10 , 0  , 0, 0 , 0, 0, NULL, NULL, 'title.injectionstep', 'title.extra_influence'            , 0, NULL, 'N0', NULL, 0),
  (33, 0x08, 8 , 1, 'valve_version'              , 0  , 0  , 0, 0 , 0, 0, 26  , NULL, 'title.injectionstep', 'title.valve_version'              , 0, NULL, 'N0', NULL, 0),
  (34, 0x08, 9 , 1, 'vaporizer_pressure'         , 100, 100, 0, 0 , 0, 0, NULL, NULL, 'title.pressurestep' , 'label.reductorpressensor'         , 0, NULL, 'N2', NULL, 0),
  (35, 0x08, 10, 2, 'Valve_total_time_ms'        , 0  , 0  , 0, 0 , 0, 0, 26  , NULL, 'title.injectionstep', 'title.valve_total_time_ms'        , 0, NULL, 'N0', NULL, 0),
  (36, 0x08, 12, 2, 'Valve_Start_Time_us'        , 0  , 0  , 0, 0 , 0, 0, 26  , NULL, 'title.injectionstep', 'title.valve_start_time_us'        , 0, NULL, 'N0', NULL, 0),
  (37, 0x08, 14, 2, 'Valve_Frequency_Hz'         , 0  , 0  , 0, 0 , 0, 0, 26  , NULL, 'title.injectionstep', 'title.valve_frequency_hz'         , 0, NULL, 'N0', NULL, 0),
  (38, 0x08, 16, 2, 'Valve_Duty_Cycle_Percentage', 0  , 0  , 0, 0 , 0, 0, 26  , NULL, 'title.injectionstep', 'title.valve_duty_cycle_percentage', 0, NULL, 'N0', NULL, 0),
  (39, 0x08, 18, 2, 'Flow_SLPM'                  , 0  , 100, 0, 0 , 0, 0, 26  , NULL, 'title.injectionstep', 'title.flow_slpm'                  , 0, NULL, 'N2', NULL, 0),
  (40, 0x08, 20, 2, 'Flow_Slope'                 , 0  , 100, 0, 0 , 0, 0, 26  , NULL, 'title.injectionstep', 'title.flow_slope'                 , 0, NULL, 'N2', NULL, 0),
  (41, 0x08, 22, 2, 'Injector_Slope'             , 0  , 100, 0, 0 , 0, 0, 26  , NULL, 'title.injectionstep', 'title.injector_slope'             , 0, NULL, 'N2', NULL, 0),
  (42, 0x08, 24, 2, 'valve_voltage_influence'    , 0  , 100, 0, 0 , 0, 0, 26  , NULL, 'title.injectionstep', 'title.valve_voltage_influence'    , 0, NULL, 'N2', NULL, 0),
  (43, 0x08, 26, 1, 'valve_voltage_level'        , 0  , 0  , 0, 0 , 0, 0, 26  , NULL, 'title.injectionstep', 'title.valve_voltage_level'        , 0, NULL, 'N0', NULL, 0),
  (44, 0x08, 27, 1, 'injcheckboxes'              , 85 , 0  , 0, 85, 0, 0, NULL, NULL, 'title.injectionstep', 'title.injcheckboxes'              , 0, NULL, 'N0', NULL, 0);

-- 0x09 StageTwoParameters / ReadParametersB / GetErrorParams / WriteInjectorParameters: fuel
-- change parameters, payload 26 bytes. Read by 004 ValidateChangeMode (P2G_* limits, matched
-- case-insensitively), 006 ConfigurationViewModel, ReportPageModel (exact keys),
-- EcuChangesViewModel. Dividers follow the value lists of 006 FuelChangeVmParameter.
-- low_gas_temp carries +128 (ReportPageModel, EcuChangesViewModel): 98..138, so 2 bytes.
INSERT INTO "EcuParameter" (Id, Command, "Index", Size, "Key", Value, Divider, Minimum, Maximum, Warning, IsExpertMode, Parentid, Payload, "Group", Title, Type, Icon, StringFormat, Tooltip, FVersion) VALUES
  (45, 0x09, 0 , 1, 'p2g_vaporizer_temp_over'        , 35  , 0 , 0, 0, 0, 0, NULL, NULL, 'title.fuelchangestep', 'title.p2g_vaporizer_temp_over'        , 0, NULL, 'N0', NULL, 0),
  (46, 0x09, 1 , 1, 'p2g_differential_pressure_over' , 5   , 10, 0, 0, 0, 0, NULL, NULL, 'title.fuelchangestep', 'title.p2g_differential_pressure_over' , 0, NULL, 'N1', NULL, 0),
  (47, 0x09, 2 , 2, 'p2g_rpm_over'                   , 1800, 0 , 0, 0, 0, 0, NULL, NULL, 'title.fuelchangestep', 'title.p2g_rpm_over'                   , 0, NULL, 'N0', NULL, 0),
  (48, 0x09, 4 , 1, 'condition_delay_time'           , 0   , 0 , 0, 0, 0, 0, NULL, NULL, 'title.fuelchangestep', 'title.condition_delay_time'           , 0, NULL, 'N0', NULL, 0),
  (49, 0x09, 5 , 1, 'delaytimeafterreducer'          , 0   , 0 , 0, 0, 0, 0, NULL, NULL, 'title.fuelchangestep', 'title.delaytimeafterreducer'          , 0, NULL, 'N0', NULL, 0),
  (50, 0x09, 6 , 1, 'fueloverlap'                    , 0   , 0 , 0, 0, 0, 0, NULL, NULL, 'title.fuelchangestep', 'title.fueloverlap'                    , 0, NULL, 'N0', NULL, 0),
  (51, 0x09, 7 , 1, 'Switch_Over_Time'               , 10  , 10, 0, 0, 0, 0, NULL, NULL, 'title.fuelchangestep', 'title.switch_over_time'               , 0, NULL, 'N1', NULL, 0),
  (52, 0x09, 8 , 1, 'fuelheckbox'                    , 0   , 0 , 0, 0, 0, 0, NULL, NULL, 'title.fuelchangestep', 'title.fuelheckbox'                    , 0, NULL, 'N0', NULL, 0),
  (53, 0x09, 9 , 1, 'g2p_vaporizer_temp_under'       , 25  , 0 , 0, 0, 0, 0, NULL, NULL, 'title.fuelchangestep', 'title.g2p_vaporizer_temp_under'       , 0, NULL, 'N0', NULL, 0),
  (54, 0x09, 10, 1, 'g2p_differential_pressure_under', 4   , 10, 0, 0, 0, 0, NULL, NULL, 'title.fuelchangestep', 'title.g2p_differential_pressure_under', 0, NULL, 'N1', NULL, 0),
  (55, 0x09, 11, 1, 'Reducer_Wait_Time'              , 15  , 10, 0, 0, 0, 0, NULL, NULL, 'title.fuelchangestep', 'title.reducer_wait_time'              , 0, NULL, 'N1', NULL, 0),
  (56, 0x09, 12, 1, 'g2p_differential_pressure_over' , 30  , 10, 0, 0, 0, 0, NULL, NULL, 'title.fuelchangestep', 'title.g2p_differential_pressure_over' , 0, NULL, 'N1', NULL, 0),
  (57, 0x09, 13, 2, 'low_gas_temp'                   , 118 , 0 , 0, 0, 0, 0, NULL, NULL, 'title.fuelchangestep', 'title.low_gas_temp'                   , 0, NULL, 'N0', NULL, 0),
  (58, 0x09, 15, 1, 'high_load_condition_type'       , 0   , 0 , 0, 0, 0, 0, NULL, NULL, 'title.fuelchangestep', 'title.high_load_condition_type'       , 0, NULL, 'N0', NULL, 0),
  (59, 0x09, 16, 2, 'g2p2g_rpm_over'                 , 6000, 0 , 0, 0, 0, 0, NULL, NULL, 'title.fuelchangestep', 'title.g2p2g_rpm_over'                 , 0, NULL, 'N0', NULL, 0),
  (60, 0x09, 18, 2, 'g2p2g_rpm_under'                , 5500, 0 , 0, 0, 0, 0, NULL, NULL, 'title.fuelchangestep', 'title.g2p2g_rpm_under'                , 0, NULL, 'N0', NULL, 0),
  (61, 0x09, 20, 2, 'fuel_enrich_rpm_over'           , 5000, 0 , 0, 0, 0, 0, NULL, NULL, 'title.fuelchangestep', 'title.fuel_enrich_rpm_over'           , 0, NULL, 'N0', NULL, 0),
  (62, 0x09, 22, 2, 'fuel_enrich_rmp_under'          , 4500, 0 , 0, 0, 0, 0, NULL, NULL, 'title.fuelchangestep', 'title.fuel_enrich_rmp_under'          , 0, NULL, 'N0', NULL, 0),
  (63, 0x09, 24, 1, 'fuel_enrich_pulse_over_ms'      , 10  , 0 , 0, 0, 0, 0, NULL, NULL, 'title.fuelchangestep', 'title.fuel_enrich_pulse_over_ms'      , 0, NULL, 'N0', NULL, 0),
  (64, 0x09, 25, 1, 'fuel_enrich_addition_time_us'   , 10  , 10, 0, 0, 0, 0, NULL, NULL, 'title.fuelchangestep', 'title.fuel_enrich_addition_time_us'   , 0, NULL, 'N1', NULL, 0);

-- 0x0A UserLevel_1_Parameters / ReadParametersC / EepromSensorsSettings: sensor parameters,
-- payload 18 bytes. Read/written by 006 SensorsStepViewModel and ConfigurationViewModel (mixed-case
-- keys, matched case-insensitively), ReportPageModel and EcuChangesViewModel (exact lowercase keys),
-- 004 OscillographViewModel (lambda_type, command 10). Gas levels are volts (thousandths).
-- rpm_sensitivity is OldByte / 10 and defaults to 0x07 / 0.7, RPM_Sensitivity2 the NewByte,
-- default 0x01 (SensorsStepViewModel fallbacks); RPM_Sensitivity2 exists from function version 5.
-- The gas levels and the sensor bits default to those of level sensor type 0 (GasLevelSensorType),
-- so the levels fall from HH to LL as SensorsViewModelValidator wants before a write. signal_wire
-- defaults to 1: GetCommandParameters takes a one-byte 0 as not supported, and the sensors step
-- then shows the first wire whatever is chosen, without the automatic sensitivity.
INSERT INTO "EcuParameter" (Id, Command, "Index", Size, "Key", Value, Divider, Minimum, Maximum, Warning, IsExpertMode, Parentid, Payload, "Group", Title, Type, Icon, StringFormat, Tooltip, FVersion) VALUES
  (65, 0x0A, 0 , 1, 'level_sensor_type'     , 0, 0   , 0, 0, 0, 0, NULL, NULL, 'title.sensorsstep', 'title.level_sensor_type'     , 0, NULL, 'N0', NULL, 0),
  (66, 0x0A, 1 , 2, 'gas_level_hh'          , 2900, 1000, 0, 0, 0, 0, NULL, NULL, 'title.sensorsstep', 'title.gas_level_hh'          , 0, NULL, 'N2', NULL, 0),
  (67, 0x0A, 3 , 2, 'gas_level_hm'          , 2400, 1000, 0, 0, 0, 0, NULL, NULL, 'title.sensorsstep', 'title.gas_level_hm'          , 0, NULL, 'N2', NULL, 0),
  (68, 0x0A, 5 , 2, 'gas_level_mm'          , 1900, 1000, 0, 0, 0, 0, NULL, NULL, 'title.sensorsstep', 'title.gas_level_mm'          , 0, NULL, 'N2', NULL, 0),
  (69, 0x0A, 7 , 2, 'gas_level_ml'          , 1400, 1000, 0, 0, 0, 0, NULL, NULL, 'title.sensorsstep', 'title.gas_level_ml'          , 0, NULL, 'N2', NULL, 0),
  (70, 0x0A, 9 , 2, 'gas_level_ll'          , 900 , 1000, 0, 0, 0, 0, NULL, NULL, 'title.sensorsstep', 'title.gas_level_ll'          , 0, NULL, 'N2', NULL, 0),
  (71, 0x0A, 11, 1, 'gas_level_sensor_param', 1, 0   , 0, 0, 0, 0, NULL, NULL, 'title.sensorsstep', 'title.gas_level_sensor_param', 0, NULL, 'N0', NULL, 0),
  (72, 0x0A, 12, 1, 'signal_wire'           , 1, 0   , 0, 0, 0, 0, NULL, NULL, 'title.sensorsstep', 'title.signal_wire'           , 0, NULL, 'N0', NULL, 0),
  (73, 0x0A, 13, 1, 'rpm_sensitivity'       , 7, 10  , 0, 0, 0, 0, NULL, NULL, 'title.sensorsstep', 'title.rpm_sensitivity'       , 0, NULL, 'N1', NULL, 0),
  (74, 0x0A, 14, 1, 'rpm_divisor'           , 0, 0   , 0, 0, 0, 0, NULL, NULL, 'title.sensorsstep', 'title.rpm_divisor'           , 0, NULL, 'N0', NULL, 0),
  (75, 0x0A, 15, 1, 'lambda_type'           , 0, 0   , 0, 0, 0, 0, NULL, NULL, 'title.sensorsstep', 'title.lambda_type'           , 0, NULL, 'N0', NULL, 0),
  (76, 0x0A, 16, 1, 'map_type'              , 0, 0   , 0, 0, 0, 0, NULL, NULL, 'title.sensorsstep', 'title.map_type'              , 0, NULL, 'N0', NULL, 0),
  (77, 0x0A, 17, 1, 'RPM_Sensitivity2'      , 1, 0   , 0, 0, 0, 0, NULL, NULL, 'title.sensorsstep', 'title.rpm_sensitivity2'      , 0, NULL, 'N0', NULL, 5);

-- 0x07 GetSequenceParams: injection sequence, read by 004 DiagnosticBaseViewModel.
-- SwitchInjectorSequenceExecute. Each fuel injector widget is matched to the row whose Title equals
-- the injector's Key, so the Titles are the fuel injector keys of 0x03.
INSERT INTO "EcuParameter" (Id, Command, "Index", Size, "Key", Value, Divider, Minimum, Maximum, Warning, IsExpertMode, Parentid, Payload, "Group", Title, Type, Icon, StringFormat, Tooltip, FVersion) VALUES
  (78, 0x07, 0 , 2, 'sequence1', 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnostic', 'fuel1', 0, NULL, 'N0', NULL, 0),
  (79, 0x07, 2 , 2, 'sequence2', 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnostic', 'fuel2', 0, NULL, 'N0', NULL, 0),
  (80, 0x07, 4 , 2, 'sequence3', 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnostic', 'fuel3', 0, NULL, 'N0', NULL, 0),
  (81, 0x07, 6 , 2, 'sequence4', 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnostic', 'fuel4', 0, NULL, 'N0', NULL, 0),
  (82, 0x07, 8 , 2, 'sequence5', 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnostic', 'fuel5', 0, NULL, 'N0', NULL, 0),
  (83, 0x07, 10, 2, 'sequence6', 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnostic', 'fuel6', 0, NULL, 'N0', NULL, 0),
  (84, 0x07, 12, 2, 'sequence7', 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnostic', 'fuel7', 0, NULL, 'N0', NULL, 0),
  (85, 0x07, 14, 2, 'sequence8', 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnostic', 'fuel8', 0, NULL, 'N0', NULL, 0);

-- 0x0F Vaporizer / ReadParametersTemps / TemperatureSensorList: temperature correction table,
-- payload 32 bytes. 006 CorrectionViewModel takes the rows in Index order: the first 16 are the
-- axis in degrees C, the next 16 the correction in % (MapRowCell clamps to -50..50).
-- ConfigurationViewModel fills Temp1..16 / Tempcorr1..16 from the injector's correction table.
INSERT INTO "EcuParameter" (Id, Command, "Index", Size, "Key", Value, Divider, Minimum, Maximum, Warning, IsExpertMode, Parentid, Payload, "Group", Title, Type, Icon, StringFormat, Tooltip, FVersion) VALUES
  (86 , 0x0F, 0 , 1, 'Temp1'     , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.temperaturestep', 'title.temp1'     , 0, NULL, 'N0', NULL, 0),
  (87 , 0x0F, 1 , 1, 'Temp2'     , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.temperaturestep', 'title.temp2'     , 0, NULL, 'N0', NULL, 0),
  (88 , 0x0F, 2 , 1, 'Temp3'     , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.temperaturestep', 'title.temp3'     , 0, NULL, 'N0', NULL, 0),
  (89 , 0x0F, 3 , 1, 'Temp4'     , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.temperaturestep', 'title.temp4'     , 0, NULL, 'N0', NULL, 0),
  (90 , 0x0F, 4 , 1, 'Temp5'     , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.temperaturestep', 'title.temp5'     , 0, NULL, 'N0', NULL, 0),
  (91 , 0x0F, 5 , 1, 'Temp6'     , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.temperaturestep', 'title.temp6'     , 0, NULL, 'N0', NULL, 0),
  (92 , 0x0F, 6 , 1, 'Temp7'     , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.temperaturestep', 'title.temp7'     , 0, NULL, 'N0', NULL, 0),
  (93 , 0x0F, 7 , 1, 'Temp8'     , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.temperaturestep', 'title.temp8'     , 0, NULL, 'N0', NULL, 0),
  (94 , 0x0F, 8 , 1, 'Temp9'     , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.temperaturestep', 'title.temp9'     , 0, NULL, 'N0', NULL, 0),
  (95 , 0x0F, 9 , 1, 'Temp10'    , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.temperaturestep', 'title.temp10'    , 0, NULL, 'N0', NULL, 0),
  (96 , 0x0F, 10, 1, 'Temp11'    , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.temperaturestep', 'title.temp11'    , 0, NULL, 'N0', NULL, 0),
  (97 , 0x0F, 11, 1, 'Temp12'    , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.temperaturestep', 'title.temp12'    , 0, NULL, 'N0', NULL, 0),
  (98 , 0x0F, 12, 1, 'Temp13'    , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.temperaturestep', 'title.temp13'    , 0, NULL, 'N0', NULL, 0),
  (99 , 0x0F, 13, 1, 'Temp14'    , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.temperaturestep', 'title.temp14'    , 0, NULL, 'N0', NULL, 0),
  (100, 0x0F, 14, 1, 'Temp15'    , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.temperaturestep', 'title.temp15'    , 0, NULL, 'N0', NULL, 0),
  (101, 0x0F, 15, 1, 'Temp16'    , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.temperaturestep', 'title.temp16'    , 0, NULL, 'N0', NULL, 0),
  (102, 0x0F, 16, 1, 'Tempcorr1' , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.temperaturestep', 'title.tempcorr1' , 0, NULL, 'N0', NULL, 0),
  (103, 0x0F, 17, 1, 'Tempcorr2' , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.temperaturestep', 'title.tempcorr2' , 0, NULL, 'N0', NULL, 0),
  (104, 0x0F, 18, 1, 'Tempcorr3' , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.temperaturestep', 'title.tempcorr3' , 0, NULL, 'N0', NULL, 0),
  (105, 0x0F, 19, 1, 'Tempcorr4' , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.temperaturestep', 'title.tempcorr4' , 0, NULL, 'N0', NULL, 0),
  (106, 0x0F, 20, 1, 'Tempcorr5' , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.temperaturestep', 'title.tempcorr5' , 0, NULL, 'N0', NULL, 0),
  (107, 0x0F, 21, 1, 'Tempcorr6' , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.temperaturestep', 'title.tempcorr6' , 0, NULL, 'N0', NULL, 0),
  (108, 0x0F, 22, 1, 'Tempcorr7' , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.temperaturestep', 'title.tempcorr7' , 0, NULL, 'N0', NULL, 0),
  (109, 0x0F, 23, 1, 'Tempcorr8' , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.temperaturestep', 'title.tempcorr8' , 0, NULL, 'N0', NULL, 0),
  (110, 0x0F, 24, 1, 'Tempcorr9' , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.temperaturestep', 'title.tempcorr9' , 0, NULL, 'N0', NULL, 0),
  (111, 0x0F, 25, 1, 'Tempcorr10', 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.temperaturestep', 'title.tempcorr10', 0, NULL, 'N0', NULL, 0),
  (112, 0x0F, 26, 1, 'Tempcorr11', 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.temperaturestep', 'title.tempcorr11', 0, NULL, 'N0', NULL, 0),
  (113, 0x0F, 27, 1, 'Tempcorr12', 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.temperaturestep', 'title.tempcorr12', 0, NULL, 'N0', NULL, 0),
  (114, 0x0F, 28, 1, 'Tempcorr13', 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.temperaturestep', 'title.tempcorr13', 0, NULL, 'N0', NULL, 0),
  (115, 0x0F, 29, 1, 'Tempcorr14', 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.temperaturestep', 'title.tempcorr14', 0, NULL, 'N0', NULL, 0),
  (116, 0x0F, 30, 1, 'Tempcorr15', 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.temperaturestep', 'title.tempcorr15', 0, NULL, 'N0', NULL, 0),
  (117, 0x0F, 31, 1, 'Tempcorr16', 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.temperaturestep', 'title.tempcorr16', 0, NULL, 'N0', NULL, 0);

-- 0x10 Temperature / PressureSensorList: pressure correction table, payload 48 bytes. 006
-- CorrectionViewModel: first 16 rows by Index are the axis in BAR (compared with the reducer
-- pressure 0.70..2.50, so 2 bytes with Divider 100), the next 16 the correction in %
-- (SupportPressureCalculation, PressureTiltingModel). No key is named by the code: the keys follow
-- the Temp/Tempcorr pattern of 0x0F.
INSERT INTO "EcuParameter" (Id, Command, "Index", Size, "Key", Value, Divider, Minimum, Maximum, Warning, IsExpertMode, Parentid, Payload, "Group", Title, Type, Icon, StringFormat, Tooltip, FVersion) VALUES
  (118, 0x10, 0 , 2, 'Press1'     , 0, 100, 0, 0, 0, 0, NULL, NULL, 'title.pressurestep', 'title.press1'     , 0, NULL, 'N2', NULL, 0),
  (119, 0x10, 2 , 2, 'Press2'     , 0, 100, 0, 0, 0, 0, NULL, NULL, 'title.pressurestep', 'title.press2'     , 0, NULL, 'N2', NULL, 0),
  (120, 0x10, 4 , 2, 'Press3'     , 0, 100, 0, 0, 0, 0, NULL, NULL, 'title.pressurestep', 'title.press3'     , 0, NULL, 'N2', NULL, 0),
  (121, 0x10, 6 , 2, 'Press4'     , 0, 100, 0, 0, 0, 0, NULL, NULL, 'title.pressurestep', 'title.press4'     , 0, NULL, 'N2', NULL, 0),
  (122, 0x10, 8 , 2, 'Press5'     , 0, 100, 0, 0, 0, 0, NULL, NULL, 'title.pressurestep', 'title.press5'     , 0, NULL, 'N2', NULL, 0),
  (123, 0x10, 10, 2, 'Press6'     , 0, 100, 0, 0, 0, 0, NULL, NULL, 'title.pressurestep', 'title.press6'     , 0, NULL, 'N2', NULL, 0),
  (124, 0x10, 12, 2, 'Press7'     , 0, 100, 0, 0, 0, 0, NULL, NULL, 'title.pressurestep', 'title.press7'     , 0, NULL, 'N2', NULL, 0),
  (125, 0x10, 14, 2, 'Press8'     , 0, 100, 0, 0, 0, 0, NULL, NULL, 'title.pressurestep', 'title.press8'     , 0, NULL, 'N2', NULL, 0),
  (126, 0x10, 16, 2, 'Press9'     , 0, 100, 0, 0, 0, 0, NULL, NULL, 'title.pressurestep', 'title.press9'     , 0, NULL, 'N2', NULL, 0),
  (127, 0x10, 18, 2, 'Press10'    , 0, 100, 0, 0, 0, 0, NULL, NULL, 'title.pressurestep', 'title.press10'    , 0, NULL, 'N2', NULL, 0),
  (128, 0x10, 20, 2, 'Press11'    , 0, 100, 0, 0, 0, 0, NULL, NULL, 'title.pressurestep', 'title.press11'    , 0, NULL, 'N2', NULL, 0),
  (129, 0x10, 22, 2, 'Press12'    , 0, 100, 0, 0, 0, 0, NULL, NULL, 'title.pressurestep', 'title.press12'    , 0, NULL, 'N2', NULL, 0),
  (130, 0x10, 24, 2, 'Press13'    , 0, 100, 0, 0, 0, 0, NULL, NULL, 'title.pressurestep', 'title.press13'    , 0, NULL, 'N2', NULL, 0),
  (131, 0x10, 26, 2, 'Press14'    , 0, 100, 0, 0, 0, 0, NULL, NULL, 'title.pressurestep', 'title.press14'    , 0, NULL, 'N2', NULL, 0),
  (132, 0x10, 28, 2, 'Press15'    , 0, 100, 0, 0, 0, 0, NULL, NULL, 'title.pressurestep', 'title.press15'    , 0, NULL, 'N2', NULL, 0),
  (133, 0x10, 30, 2, 'Press16'    , 0, 100, 0, 0, 0, 0, NULL, NULL, 'title.pressurestep', 'title.press16'    , 0, NULL, 'N2', NULL, 0),
  (134, 0x10, 32, 1, 'Presscorr1' , 0, 0  , 0, 0, 0, 0, NULL, NULL, 'title.pressurestep', 'title.presscorr1' , 0, NULL, 'N0', NULL, 0),
  (135, 0x10, 33, 1, 'Presscorr2' , 0, 0  , 0, 0, 0, 0, NULL, NULL, 'title.pressurestep', 'title.presscorr2' , 0, NULL, 'N0', NULL, 0),
  (136, 0x10, 34, 1, 'Presscorr3' , 0, 0  , 0, 0, 0, 0, NULL, NULL, 'title.pressurestep', 'title.presscorr3' , 0, NULL, 'N0', NULL, 0),
  (137, 0x10, 35, 1, 'Presscorr4' , 0, 0  , 0, 0, 0, 0, NULL, NULL, 'title.pressurestep', 'title.presscorr4' , 0, NULL, 'N0', NULL, 0),
  (138, 0x10, 36, 1, 'Presscorr5' , 0, 0  , 0, 0, 0, 0, NULL, NULL, 'title.pressurestep', 'title.presscorr5' , 0, NULL, 'N0', NULL, 0),
  (139, 0x10, 37, 1, 'Presscorr6' , 0, 0  , 0, 0, 0, 0, NULL, NULL, 'title.pressurestep', 'title.presscorr6' , 0, NULL, 'N0', NULL, 0),
  (140, 0x10, 38, 1, 'Presscorr7' , 0, 0  , 0, 0, 0, 0, NULL, NULL, 'title.pressurestep', 'title.presscorr7' , 0, NULL, 'N0', NULL, 0),
  (141, 0x10, 39, 1, 'Presscorr8' , 0, 0  , 0, 0, 0, 0, NULL, NULL, 'title.pressurestep', 'title.presscorr8' , 0, NULL, 'N0', NULL, 0),
  (142, 0x10, 40, 1, 'Presscorr9' , 0, 0  , 0, 0, 0, 0, NULL, NULL, 'title.pressurestep', 'title.presscorr9' , 0, NULL, 'N0', NULL, 0),
  (143, 0x10, 41, 1, 'Presscorr10', 0, 0  , 0, 0, 0, 0, NULL, NULL, 'title.pressurestep', 'title.presscorr10', 0, NULL, 'N0', NULL, 0),
  (144, 0x10, 42, 1, 'Presscorr11', 0, 0  , 0, 0, 0, 0, NULL, NULL, 'title.pressurestep', 'title.presscorr11', 0, NULL, 'N0', NULL, 0),
  (145, 0x10, 43, 1, 'Presscorr12', 0, 0  , 0, 0, 0, 0, NULL, NULL, 'title.pressurestep', 'title.presscorr12', 0, NULL, 'N0', NULL, 0),
  (146, 0x10, 44, 1, 'Presscorr13', 0, 0  , 0, 0, 0, 0, NULL, NULL, 'title.pressurestep', 'title.presscorr13', 0, NULL, 'N0', NULL, 0),
  (147, 0x10, 45, 1, 'Presscorr14', 0, 0  , 0, 0, 0, 0, NULL, NULL, 'title.pressurestep', 'title.presscorr14', 0, NULL, 'N0', NULL, 0),
  (148, 0x10, 46, 1, 'Presscorr15', 0, 0  , 0, 0, 0, 0, NULL, NULL, 'title.pressurestep', 'title.presscorr15', 0, NULL, 'N0', NULL, 0),
  (149, 0x10, 47, 1, 'Presscorr16', 0, 0  , 0, 0, 0, 0, NULL, NULL, 'title.pressurestep', 'title.presscorr16', 0, NULL, 'N0', NULL, 0);

-- 0x12 ReadParametersC6 / EepromTimeSettings / WorkingTimes: tank times in seconds, read with
-- payload [01] by 006 ConfigurationViewModel, SensorsStepViewModel, ReportPageModel.
INSERT INTO "EcuParameter" (Id, Command, "Index", Size, "Key", Value, Divider, Minimum, Maximum, Warning, IsExpertMode, Parentid, Payload, "Group", Title, Type, Icon, StringFormat, Tooltip, FVersion) VALUES
  (150, 0x12, 0, 4, 'GasTankEtalonTime' , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.sensorsstep', 'title.gastanketalontime' , 0, NULL, 'N0', NULL, 0),
  (151, 0x12, 4, 4, 'GasTankCurrentTime', 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.sensorsstep', 'title.gastankcurrenttime', 0, NULL, 'N0', NULL, 0);

-- 0x18 GetCorrection / GetCorrectionParams: live correction block, read every 300 ms by 002
-- DiagnosticService and listed by 004 DiagnosticBaseViewModel, which leaves out "voltage" and adds
-- the computed "total" (Divider 10) of the others: the live temperature and pressure corrections
-- (the tables of the correction step), % signed, Divider 10. "voltage" is the only key the code names.
INSERT INTO "EcuParameter" (Id, Command, "Index", Size, "Key", Value, Divider, Minimum, Maximum, Warning, IsExpertMode, Parentid, Payload, "Group", Title, Type, Icon, StringFormat, Tooltip, FVersion) VALUES
  (152, 0x18, 0, 2, 'voltage'         , 0, 10, 0, 0, 0, 0, NULL, NULL, 'title.diagnostic', 'title.voltage'         , 0, NULL, 'N1', NULL, 0),
  (153, 0x18, 2, 2, 'temp_correction' , 0, 10, 0, 0, 0, 0, NULL, NULL, 'title.diagnostic', 'title.temp_correction' , 0, NULL, 'N1', NULL, 0),
  (154, 0x18, 4, 2, 'press_correction', 0, 10, 0, 0, 0, 0, NULL, NULL, 'title.diagnostic', 'title.press_correction', 0, NULL, 'N1', NULL, 0);

-- 0x1E EmergencyMode: 006 EcuChangesViewModel keeps only reducer_temperature of command 30
-- (+128 offset, read unsigned).
INSERT INTO "EcuParameter" (Id, Command, "Index", Size, "Key", Value, Divider, Minimum, Maximum, Warning, IsExpertMode, Parentid, Payload, "Group", Title, Type, Icon, StringFormat, Tooltip, FVersion) VALUES
  (155, 0x1E, 0, 1, 'reducer_temperature', 188, 0, 0, 0, 0, 0, NULL, NULL, 'title.fuelchangestep', 'title.reducer_temperature', 0, NULL, 'N0', NULL, 0);

-- 0x19 ReadMapColumns / ReadMapColumnsDefault / Gasman1Bytes: map column headers map1..map16,
-- u8 (read unsigned). 006 ConfigurationViewModel; FuelMapColumnHeader shows 600..9000 rpm in steps
-- of 100, so Divider 0.01 (raw 7 = 700 rpm). Defaults: ConfigurationViewModel loads them for gas
-- type 0 (LoadDefaultParameters); the values are the column set the code writes for other gases.
INSERT INTO "EcuParameter" (Id, Command, "Index", Size, "Key", Value, Divider, Minimum, Maximum, Warning, IsExpertMode, Parentid, Payload, "Group", Title, Type, Icon, StringFormat, Tooltip, FVersion) VALUES
  (156, 0x19, 0 , 1, 'map1' , 7 , 0.01, 0, 0, 0, 0, NULL, NULL, 'title.mapcalibration', 'title.map1' , 0, NULL, 'N0', NULL, 0),
  (157, 0x19, 1 , 1, 'map2' , 9 , 0.01, 0, 0, 0, 0, NULL, NULL, 'title.mapcalibration', 'title.map2' , 0, NULL, 'N0', NULL, 0),
  (158, 0x19, 2 , 1, 'map3' , 12, 0.01, 0, 0, 0, 0, NULL, NULL, 'title.mapcalibration', 'title.map3' , 0, NULL, 'N0', NULL, 0),
  (159, 0x19, 3 , 1, 'map4' , 15, 0.01, 0, 0, 0, 0, NULL, NULL, 'title.mapcalibration', 'title.map4' , 0, NULL, 'N0', NULL, 0),
  (160, 0x19, 4 , 1, 'map5' , 16, 0.01, 0, 0, 0, 0, NULL, NULL, 'title.mapcalibration', 'title.map5' , 0, NULL, 'N0', NULL, 0),
  (161, 0x19, 5 , 1, 'map6' , 17, 0.01, 0, 0, 0, 0, NULL, NULL, 'title.mapcalibration', 'title.map6' , 0, NULL, 'N0', NULL, 0),
  (162, 0x19, 6 , 1, 'map7' , 18, 0.01, 0, 0, 0, 0, NULL, NULL, 'title.mapcalibration', 'title.map7' , 0, NULL, 'N0', NULL, 0),
  (163, 0x19, 7 , 1, 'map8' , 19, 0.01, 0, 0, 0, 0, NULL, NULL, 'title.mapcalibration', 'title.map8' , 0, NULL, 'N0', NULL, 0),
  (164, 0x19, 8 , 1, 'map9' , 20, 0.01, 0, 0, 0, 0, NULL, NULL, 'title.mapcalibration', 'title.map9' , 0, NULL, 'N0', NULL, 0),
  (165, 0x19, 9 , 1, 'map10', 21, 0.01, 0, 0, 0, 0, NULL, NULL, 'title.mapcalibration', 'title.map10', 0, NULL, 'N0', NULL, 0),
  (166, 0x19, 10, 1, 'map11', 22, 0.01, 0, 0, 0, 0, NULL, NULL, 'title.mapcalibration', 'title.map11', 0, NULL, 'N0', NULL, 0),
  (167, 0x19, 11, 1, 'map12', 25, 0.01, 0, 0, 0, 0, NULL, NULL, 'title.mapcalibration', 'title.map12', 0, NULL, 'N0', NULL, 0),
  (168, 0x19, 12, 1, 'map13', 28, 0.01, 0, 0, 0, 0, NULL, NULL, 'title.mapcalibration', 'title.map13', 0, NULL, 'N0', NULL, 0),
  (169, 0x19, 13, 1, 'map14', 30, 0.01, 0, 0, 0, 0, NULL, NULL, 'title.mapcalibration', 'title.map14', 0, NULL, 'N0', NULL, 0),
  (170, 0x19, 14, 1, 'map15', 31, 0.01, 0, 0, 0, 0, NULL, NULL, 'title.mapcalibration', 'title.map15', 0, NULL, 'N0', NULL, 0),
  (171, 0x19, 15, 1, 'map16', 35, 0.01, 0, 0, 0, 0, NULL, NULL, 'title.mapcalibration', 'title.map16', 0, NULL, 'N0', NULL, 0);

-- 0x1A ReadMapRows / Gasman2Bytes: map row headers map17..map32, u8 (read unsigned). 006
-- ConfigurationViewModel; FuelMapRowHeader shows 1.0..25.0 ms in steps of 0.1, so Divider 10.
-- Defaults: the rows of MapTableRows 1 (1.0..16.0 ms).
INSERT INTO "EcuParameter" (Id, Command, "Index", Size, "Key", Value, Divider, Minimum, Maximum, Warning, IsExpertMode, Parentid, Payload, "Group", Title, Type, Icon, StringFormat, Tooltip, FVersion) VALUES
  (172, 0x1A, 0 , 1, 'map17', 10, 10, 0, 0, 0, 0, NULL, NULL, 'title.mapcalibration', 'title.map17', 0, NULL, 'N1', NULL, 0),
  (173, 0x1A, 1 , 1, 'map18', 20, 10, 0, 0, 0, 0, NULL, NULL, 'title.mapcalibration', 'title.map18', 0, NULL, 'N1', NULL, 0),
  (174, 0x1A, 2 , 1, 'map19', 30, 10, 0, 0, 0, 0, NULL, NULL, 'title.mapcalibration', 'title.map19', 0, NULL, 'N1', NULL, 0),
  (175, 0x1A, 3 , 1, 'map20', 40, 10, 0, 0, 0, 0, NULL, NULL, 'title.mapcalibration', 'title.map20', 0, NULL, 'N1', NULL, 0),
  (176, 0x1A, 4 , 1, 'map21', 50, 10, 0, 0, 0, 0, NULL, NULL, 'title.mapcalibration', 'title.map21', 0, NULL, 'N1', NULL, 0),
  (177, 0x1A, 5 , 1, 'map22', 60, 10, 0, 0, 0, 0, NULL, NULL, 'title.mapcalibration', 'title.map22', 0, NULL, 'N1', NULL, 0),
  (178, 0x1A, 6 , 1, 'map23', 70, 10, 0, 0, 0, 0, NULL, NULL, 'title.mapcalibration', 'title.map23', 0, NULL, 'N1', NULL, 0),
  (179, 0x1A, 7 , 1, 'map24', 80, 10, 0, 0, 0, 0, NULL, NULL, 'title.mapcalibration', 'title.map24', 0, NULL, 'N1', NULL, 0),
  (180, 0x1A, 8 , 1, 'map25', 90, 10, 0, 0, 0, 0, NULL, NULL, 'title.mapcalibration', 'title.map25', 0, NULL, 'N1', NULL, 0),
  (181, 0x1A, 9 , 1, 'map26', 100, 10, 0, 0, 0, 0, NULL, NULL, 'title.mapcalibration', 'title.map26', 0, NULL, 'N1', NULL, 0),
  (182, 0x1A, 10, 1, 'map27', 110, 10, 0, 0, 0, 0, NULL, NULL, 'title.mapcalibration', 'title.map27', 0, NULL, 'N1', NULL, 0),
  (183, 0x1A, 11, 1, 'map28', 120, 10, 0, 0, 0, 0, NULL, NULL, 'title.mapcalibration', 'title.map28', 0, NULL, 'N1', NULL, 0),
  (184, 0x1A, 12, 1, 'map29', 130, 10, 0, 0, 0, 0, NULL, NULL, 'title.mapcalibration', 'title.map29', 0, NULL, 'N1', NULL, 0),
  (185, 0x1A, 13, 1, 'map30', 140, 10, 0, 0, 0, 0, NULL, NULL, 'title.mapcalibration', 'title.map30', 0, NULL, 'N1', NULL, 0),
  (186, 0x1A, 14, 1, 'map31', 150, 10, 0, 0, 0, 0, NULL, NULL, 'title.mapcalibration', 'title.map31', 0, NULL, 'N1', NULL, 0),
  (187, 0x1A, 15, 1, 'map32', 160, 10, 0, 0, 0, 0, NULL, NULL, 'title.mapcalibration', 'title.map32', 0, NULL, 'N1', NULL, 0);

-- 0x1F Read_Column_Header / Write_Column_Header: adaptation column headers (RPM, 600..9000,
-- AdaptMapColumnHeader), 2 bytes. 006 AdaptationViewModel, function version 5. No key is named by
-- the code: the keys follow the map1..map32 scheme of 0x19/0x1A. Defaults: RPM 800..6800.
INSERT INTO "EcuParameter" (Id, Command, "Index", Size, "Key", Value, Divider, Minimum, Maximum, Warning, IsExpertMode, Parentid, Payload, "Group", Title, Type, Icon, StringFormat, Tooltip, FVersion) VALUES
  (188, 0x1F, 0 , 2, 'adapt_map1' , 800, 0, 0, 0, 0, 0, NULL, NULL, 'title.mapadaptation', 'title.adapt_map1' , 0, NULL, 'N0', NULL, 5),
  (189, 0x1F, 2 , 2, 'adapt_map2' , 1200, 0, 0, 0, 0, 0, NULL, NULL, 'title.mapadaptation', 'title.adapt_map2' , 0, NULL, 'N0', NULL, 5),
  (190, 0x1F, 4 , 2, 'adapt_map3' , 1600, 0, 0, 0, 0, 0, NULL, NULL, 'title.mapadaptation', 'title.adapt_map3' , 0, NULL, 'N0', NULL, 5),
  (191, 0x1F, 6 , 2, 'adapt_map4' , 2000, 0, 0, 0, 0, 0, NULL, NULL, 'title.mapadaptation', 'title.adapt_map4' , 0, NULL, 'N0', NULL, 5),
  (192, 0x1F, 8 , 2, 'adapt_map5' , 2400, 0, 0, 0, 0, 0, NULL, NULL, 'title.mapadaptation', 'title.adapt_map5' , 0, NULL, 'N0', NULL, 5),
  (193, 0x1F, 10, 2, 'adapt_map6' , 2800, 0, 0, 0, 0, 0, NULL, NULL, 'title.mapadaptation', 'title.adapt_map6' , 0, NULL, 'N0', NULL, 5),
  (194, 0x1F, 12, 2, 'adapt_map7' , 3200, 0, 0, 0, 0, 0, NULL, NULL, 'title.mapadaptation', 'title.adapt_map7' , 0, NULL, 'N0', NULL, 5),
  (195, 0x1F, 14, 2, 'adapt_map8' , 3600, 0, 0, 0, 0, 0, NULL, NULL, 'title.mapadaptation', 'title.adapt_map8' , 0, NULL, 'N0', NULL, 5),
  (196, 0x1F, 16, 2, 'adapt_map9' , 4000, 0, 0, 0, 0, 0, NULL, NULL, 'title.mapadaptation', 'title.adapt_map9' , 0, NULL, 'N0', NULL, 5),
  (197, 0x1F, 18, 2, 'adapt_map10', 4400, 0, 0, 0, 0, 0, NULL, NULL, 'title.mapadaptation', 'title.adapt_map10', 0, NULL, 'N0', NULL, 5),
  (198, 0x1F, 20, 2, 'adapt_map11', 4800, 0, 0, 0, 0, 0, NULL, NULL, 'title.mapadaptation', 'title.adapt_map11', 0, NULL, 'N0', NULL, 5),
  (199, 0x1F, 22, 2, 'adapt_map12', 5200, 0, 0, 0, 0, 0, NULL, NULL, 'title.mapadaptation', 'title.adapt_map12', 0, NULL, 'N0', NULL, 5),
  (200, 0x1F, 24, 2, 'adapt_map13', 5600, 0, 0, 0, 0, 0, NULL, NULL, 'title.mapadaptation', 'title.adapt_map13', 0, NULL, 'N0', NULL, 5),
  (201, 0x1F, 26, 2, 'adapt_map14', 6000, 0, 0, 0, 0, 0, NULL, NULL, 'title.mapadaptation', 'title.adapt_map14', 0, NULL, 'N0', NULL, 5),
  (202, 0x1F, 28, 2, 'adapt_map15', 6400, 0, 0, 0, 0, 0, NULL, NULL, 'title.mapadaptation', 'title.adapt_map15', 0, NULL, 'N0', NULL, 5),
  (203, 0x1F, 30, 2, 'adapt_map16', 6800, 0, 0, 0, 0, 0, NULL, NULL, 'title.mapadaptation', 'title.adapt_map16', 0, NULL, 'N0', NULL, 5);

-- 0x20 Read_Row_Header / Write_Row_Header: adaptation row headers (BAR, AdaptMapRowHeader), u8
-- (read unsigned). CalculateRowHraders writes 6, 12, .. 96 (or 12 .. 192), the last header is
-- capped at 2.5 BAR: Divider 100. Defaults: 0.06..0.96 BAR, the rows CalculateRowHraders writes
-- for engine types other than 1.
INSERT INTO "EcuParameter" (Id, Command, "Index", Size, "Key", Value, Divider, Minimum, Maximum, Warning, IsExpertMode, Parentid, Payload, "Group", Title, Type, Icon, StringFormat, Tooltip, FVersion) VALUES
  (204, 0x20, 0 , 1, 'adapt_map17', 6, 100, 0, 0, 0, 0, NULL, NULL, 'title.mapadaptation', 'title.adapt_map17', 0, NULL, 'N2', NULL, 5),
  (205, 0x20, 1 , 1, 'adapt_map18', 12, 100, 0, 0, 0, 0, NULL, NULL, 'title.mapadaptation', 'title.adapt_map18', 0, NULL, 'N2', NULL, 5),
  (206, 0x20, 2 , 1, 'adapt_map19', 18, 100, 0, 0, 0, 0, NULL, NULL, 'title.mapadaptation', 'title.adapt_map19', 0, NULL, 'N2', NULL, 5),
  (207, 0x20, 3 , 1, 'adapt_map20', 24, 100, 0, 0, 0, 0, NULL, NULL, 'title.mapadaptation', 'title.adapt_map20', 0, NULL, 'N2', NULL, 5),
  (208, 0x20, 4 , 1, 'adapt_map21', 30, 100, 0, 0, 0, 0, NULL, NULL, 'title.mapadaptation', 'title.adapt_map21', 0, NULL, 'N2', NULL, 5),
  (209, 0x20, 5 , 1, 'adapt_map22', 36, 100, 0, 0, 0, 0, NULL, NULL, 'title.mapadaptation', 'title.adapt_map22', 0, NULL, 'N2', NULL, 5),
  (210, 0x20, 6 , 1, 'adapt_map23', 42, 100, 0, 0, 0, 0, NULL, NULL, 'title.mapadaptation', 'title.adapt_map23', 0, NULL, 'N2', NULL, 5),
  (211, 0x20, 7 , 1, 'adapt_map24', 48, 100, 0, 0, 0, 0, NULL, NULL, 'title.mapadaptation', 'title.adapt_map24', 0, NULL, 'N2', NULL, 5),
  (212, 0x20, 8 , 1, 'adapt_map25', 54, 100, 0, 0, 0, 0, NULL, NULL, 'title.mapadaptation', 'title.adapt_map25', 0, NULL, 'N2', NULL, 5),
  (213, 0x20, 9 , 1, 'adapt_map26', 60, 100, 0, 0, 0, 0, NULL, NULL, 'title.mapadaptation', 'title.adapt_map26', 0, NULL, 'N2', NULL, 5),
  (214, 0x20, 10, 1, 'adapt_map27', 66, 100, 0, 0, 0, 0, NULL, NULL, 'title.mapadaptation', 'title.adapt_map27', 0, NULL, 'N2', NULL, 5),
  (215, 0x20, 11, 1, 'adapt_map28', 72, 100, 0, 0, 0, 0, NULL, NULL, 'title.mapadaptation', 'title.adapt_map28', 0, NULL, 'N2', NULL, 5),
  (216, 0x20, 12, 1, 'adapt_map29', 78, 100, 0, 0, 0, 0, NULL, NULL, 'title.mapadaptation', 'title.adapt_map29', 0, NULL, 'N2', NULL, 5),
  (217, 0x20, 13, 1, 'adapt_map30', 84, 100, 0, 0, 0, 0, NULL, NULL, 'title.mapadaptation', 'title.adapt_map30', 0, NULL, 'N2', NULL, 5),
  (218, 0x20, 14, 1, 'adapt_map31', 90, 100, 0, 0, 0, 0, NULL, NULL, 'title.mapadaptation', 'title.adapt_map31', 0, NULL, 'N2', NULL, 5),
  (219, 0x20, 15, 1, 'adapt_map32', 96, 100, 0, 0, 0, 0, NULL, NULL, 'title.mapadaptation', 'title.adapt_map32', 0, NULL, 'N2', NULL, 5);

-- 0x22 ModelMapSettings / Read_Adaptation_Settings: adaptation settings, u8 each (read
-- unsigned), written whole by 006 ModelMapSettingsViewModel.WriteParameterSuccess; read by
-- AdaptationViewModel (MMSettingsModel) and FastAdaptGrid (offset_method). Function version 5.
-- adaptivity_method defaults to 1 and adaptivity_tolerance to 10 (the values AdaptationViewModel
-- falls back to); the choices of ModelMapSettingsViewModel default to a row of their MM* list.
-- stability_time is seconds (MMStabilityTimes), Divider 0.001: AdaptationViewModel.StabilityTime
-- (ValueDivided) is the milliseconds AdaptView waits before it updates the collected points.
INSERT INTO "EcuParameter" (Id, Command, "Index", Size, "Key", Value, Divider, Minimum, Maximum, Warning, IsExpertMode, Parentid, Payload, "Group", Title, Type, Icon, StringFormat, Tooltip, FVersion) VALUES
  (220, 0x22, 0 , 1, 'adaptivity_method'              , 1 , 0    , 0, 0, 0, 0, NULL, NULL, 'title.modelmapsettings', 'title.adaptivity_method'              , 0, NULL, 'N0', NULL, 5),
  (221, 0x22, 1 , 1, 'adaptivity_tolerance'           , 10, 0    , 0, 0, 0, 0, NULL, NULL, 'title.modelmapsettings', 'title.adaptivity_tolerance'           , 0, NULL, 'N0', NULL, 5),
  (222, 0x22, 2 , 1, 'adaptivity_tolerance_percentage', 0 , 0    , 0, 0, 0, 0, NULL, NULL, 'title.modelmapsettings', 'title.adaptivity_tolerance_percentage', 0, NULL, 'N0', NULL, 5),
  (223, 0x22, 3 , 1, 'adaptivity_max_correction'      , 0 , 0    , 0, 0, 0, 0, NULL, NULL, 'title.modelmapsettings', 'title.adaptivity_max_correction'      , 0, NULL, 'N0', NULL, 5),
  (224, 0x22, 4 , 1, 'offset_method'                  , 0 , 0    , 0, 0, 0, 0, NULL, NULL, 'title.modelmapsettings', 'title.offset_method'                  , 0, NULL, 'N0', NULL, 5),
  (225, 0x22, 5 , 1, 'stability_time'                 , 2 , 0.001, 0, 0, 0, 0, NULL, NULL, 'title.modelmapsettings', 'title.stability_time'                 , 0, NULL, 'N0', NULL, 5),
  (226, 0x22, 6 , 1, 'min_red_temp'                   , 30, 0    , 0, 0, 0, 0, NULL, NULL, 'title.modelmapsettings', 'title.min_red_temp'                   , 0, NULL, 'N0', NULL, 5),
  (227, 0x22, 7 , 1, 'collect_delay_time'             , 2 , 0    , 0, 0, 0, 0, NULL, NULL, 'title.modelmapsettings', 'title.collect_delay_time'             , 0, NULL, 'N0', NULL, 5),
  (228, 0x22, 8 , 1, 'collect_avg_acc'                , 4 , 0    , 0, 0, 0, 0, NULL, NULL, 'title.modelmapsettings', 'title.collect_avg_acc'                , 0, NULL, 'N0', NULL, 5),
  (229, 0x22, 9 , 1, 'min_rpm'                        , 8 , 0    , 0, 0, 0, 0, NULL, NULL, 'title.modelmapsettings', 'title.min_rpm'                        , 0, NULL, 'N0', NULL, 5),
  (230, 0x22, 10, 1, 'max_rpm'                        , 40, 0    , 0, 0, 0, 0, NULL, NULL, 'title.modelmapsettings', 'title.max_rpm'                        , 0, NULL, 'N0', NULL, 5),
  (231, 0x22, 11, 1, 'petrol_map_auto_lock'           , 0 , 0    , 0, 0, 0, 0, NULL, NULL, 'title.modelmapsettings', 'title.petrol_map_auto_lock'           , 0, NULL, 'N0', NULL, 5),
  (232, 0x22, 12, 1, 'petrol_map_auto_lock_counter'   , 0 , 0    , 0, 0, 0, 0, NULL, NULL, 'title.modelmapsettings', 'title.petrol_map_auto_lock_counter'   , 0, NULL, 'N0', NULL, 5),
  (233, 0x22, 13, 1, 'adaptation_type'                , 0 , 0    , 0, 0, 0, 0, NULL, NULL, 'title.modelmapsettings', 'title.adaptation_type'                , 0, NULL, 'N0', NULL, 5),
  (234, 0x22, 14, 1, 'adaptation_time'                , 2 , 0    , 0, 0, 0, 0, NULL, NULL, 'title.modelmapsettings', 'title.adaptation_time'                , 0, NULL, 'N0', NULL, 5);

-- 0x23 ModelMapStatus / Read_Adaptation_Progress / Write_Adaptation_Settings: adaptation status,
-- payload 25 bytes; also the reply of SetAdaptationProgress/StopAdaptation. 006
-- ModelMapSettingsViewModel, AdaptationViewModel, 002 EcuControlService.SetAdaptationProgress
-- (adaptation_progress_status, u8 read unsigned). The times are seconds and reach 950000 (the
-- "always" limit of ModelMapSettingsViewModel), so 4 bytes. Function version 5. The status
-- defaults to 1, WaitingCommand: the adaptation is stopped and Start starts it.
INSERT INTO "EcuParameter" (Id, Command, "Index", Size, "Key", Value, Divider, Minimum, Maximum, Warning, IsExpertMode, Parentid, Payload, "Group", Title, Type, Icon, StringFormat, Tooltip, FVersion) VALUES
  (235, 0x23, 0 , 1, 'adaptation_progress_status', 1, 0, 0, 0, 0, 0, NULL, NULL, 'title.modelmapsettings', 'title.adaptation_progress_status', 0, NULL, 'N0', NULL, 5),
  (236, 0x23, 1 , 4, 'time_on_petrol'            , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.modelmapsettings', 'title.time_on_petrol'            , 0, NULL, 'N0', NULL, 5),
  (237, 0x23, 5 , 4, 'time_on_gas'               , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.modelmapsettings', 'title.time_on_gas'               , 0, NULL, 'N0', NULL, 5),
  (238, 0x23, 9 , 4, 'collect_time_on_petrol'    , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.modelmapsettings', 'title.collect_time_on_petrol'    , 0, NULL, 'N0', NULL, 5),
  (239, 0x23, 13, 4, 'collect_time_on_gas'       , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.modelmapsettings', 'title.collect_time_on_gas'       , 0, NULL, 'N0', NULL, 5),
  (240, 0x23, 17, 4, 'map_collect_petrol_time'   , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.modelmapsettings', 'title.map_collect_petrol_time'   , 0, NULL, 'N0', NULL, 5),
  (241, 0x23, 21, 4, 'map_collect_gas_time'      , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.modelmapsettings', 'title.map_collect_gas_time'      , 0, NULL, 'N0', NULL, 5);

-- 0xC3 AutoCalibrationResult / AirConsumption: auto calibration result, payload 16 bytes. 002
-- AutoCalibrationService.GetCalibrationResult, 006 ReportPageModel, CalibrationResultsViewModel,
-- CorrectionViewModel (pressvap - presscol). Same scaling as the live keys of 0x03.
INSERT INTO "EcuParameter" (Id, Command, "Index", Size, "Key", Value, Divider, Minimum, Maximum, Warning, IsExpertMode, Parentid, Payload, "Group", Title, Type, Icon, StringFormat, Tooltip, FVersion) VALUES
  (242, 0xC3, 0 , 2, 'fuelavg' , 0, 100 , 0, 0, 0, 0, NULL, NULL, 'title.autocalibrationstep', 'title.fuelavg' , 0, NULL, 'N2', NULL, 0),
  (243, 0xC3, 2 , 2, 'gasavg'  , 0, 100 , 0, 0, 0, 0, NULL, NULL, 'title.autocalibrationstep', 'title.gasavg'  , 0, NULL, 'N2', NULL, 0),
  (244, 0xC3, 4 , 2, 'rpm'     , 0, 0   , 0, 0, 0, 0, NULL, NULL, 'title.autocalibrationstep', 'title.rpm'     , 0, NULL, 'N0', NULL, 0),
  (245, 0xC3, 6 , 2, 'presscol', 0, 1000, 0, 0, 0, 0, NULL, NULL, 'title.autocalibrationstep', 'title.presscol', 0, NULL, 'N2', NULL, 0),
  (246, 0xC3, 8 , 2, 'pressvap', 0, 1000, 0, 0, 0, 0, NULL, NULL, 'title.autocalibrationstep', 'title.pressvap', 0, NULL, 'N2', NULL, 0),
  (247, 0xC3, 10, 2, 'volt'    , 0, 100 , 0, 0, 0, 0, NULL, NULL, 'title.autocalibrationstep', 'title.volt'    , 0, NULL, 'N2', NULL, 0),
  (248, 0xC3, 12, 2, 'tempvap' , 0, 0   , 0, 0, 0, 0, NULL, NULL, 'title.autocalibrationstep', 'title.tempvap' , 0, NULL, 'N0', NULL, 0),
  (249, 0xC3, 14, 2, 'tempgas' , 0, 0   , 0, 0, 0, 0, NULL, NULL, 'title.autocalibrationstep', 'title.tempgas' , 0, NULL, 'N0', NULL, 0);

-- 0xF3 ErrorStatus / GetErrorsStatus, 0xF4 CounterStatus, 0xF5 Activate: one byte per
-- DiagnosticError key (003 Models/DiagnosticError.cs), at Index = code - 1, payload 15 bytes each.
-- 002 DiagnosticService (0xF3 every 10 s, GetCheckEngineColor), GetCurrentSettings (payload [00]),
-- GetDiagnosticCodes/SetDiagnose (attach by key). "UnknownError" (0xFE) is a key because
-- GetDiagnosticErrorCodes looks up DiagnosticError.UnknownError.ToString(); "fakeerror" (0x00) is
-- not, because a 0x00 code byte is skipped and no code looks that key up. Defaults: status 2
-- (ErrorStatus.enstatusok), counter 0, action 1 (ActionStatus.enActionNoAction).
INSERT INTO "EcuParameter" (Id, Command, "Index", Size, "Key", Value, Divider, Minimum, Maximum, Warning, IsExpertMode, Parentid, Payload, "Group", Title, Type, Icon, StringFormat, Tooltip, FVersion) VALUES
  (250, 0xF3, 0 , 1, 'gasleakage'         , 2, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.gasleakage'         , 0, NULL, 'N0', NULL, 0),
  (251, 0xF3, 1 , 1, 'eeprom'             , 2, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.eeprom'             , 0, NULL, 'N0', NULL, 0),
  (252, 0xF3, 2 , 1, 'mapconnection'      , 2, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.mapconnection'      , 0, NULL, 'N0', NULL, 0),
  (253, 0xF3, 3 , 1, 'pultconnection'     , 2, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.pultconnection'     , 0, NULL, 'N0', NULL, 0),
  (254, 0xF3, 4 , 1, 'lowreducerpressure' , 2, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.lowreducerpressure' , 0, NULL, 'N0', NULL, 0),
  (255, 0xF3, 5 , 1, 'lowreducertemp'     , 2, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.lowreducertemp'     , 0, NULL, 'N0', NULL, 0),
  (256, 0xF3, 6 , 1, 'rpmover'            , 2, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.rpmover'            , 0, NULL, 'N0', NULL, 0),
  (257, 0xF3, 7 , 1, 'badconditions2gas'  , 2, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.badconditions2gas'  , 0, NULL, 'N0', NULL, 0),
  (258, 0xF3, 8 , 1, 'gasoffpermanently'  , 2, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.gasoffpermanently'  , 0, NULL, 'N0', NULL, 0),
  (259, 0xF3, 9 , 1, 'lowvoltage'         , 2, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.lowvoltage'         , 0, NULL, 'N0', NULL, 0),
  (260, 0xF3, 10, 1, 'highreducerpressure', 2, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.highreducerpressure', 0, NULL, 'N0', NULL, 0),
  (261, 0xF3, 11, 1, 'servicetimesoon'    , 2, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.servicetimesoon'    , 0, NULL, 'N0', NULL, 0),
  (262, 0xF3, 12, 1, 'lowgastemperature'  , 2, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.lowgastemperature'  , 0, NULL, 'N0', NULL, 0),
  (263, 0xF3, 13, 1, 'servicetime'        , 2, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.servicetime'        , 0, NULL, 'N0', NULL, 0),
  (264, 0xF3, 14, 1, 'UnknownError'       , 2, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.unknownerror'       , 0, NULL, 'N0', NULL, 0);

INSERT INTO "EcuParameter" (Id, Command, "Index", Size, "Key", Value, Divider, Minimum, Maximum, Warning, IsExpertMode, Parentid, Payload, "Group", Title, Type, Icon, StringFormat, Tooltip, FVersion) VALUES
  (265, 0xF4, 0 , 1, 'gasleakage'         , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.gasleakage'         , 0, NULL, 'N0', NULL, 0),
  (266, 0xF4, 1 , 1, 'eeprom'             , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.eeprom'             , 0, NULL, 'N0', NULL, 0),
  (267, 0xF4, 2 , 1, 'mapconnection'      , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.mapconnection'      , 0, NULL, 'N0', NULL, 0),
  (268, 0xF4, 3 , 1, 'pultconnection'     , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.pultconnection'     , 0, NULL, 'N0', NULL, 0),
  (269, 0xF4, 4 , 1, 'lowreducerpressure' , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.lowreducerpressure' , 0, NULL, 'N0', NULL, 0),
  (270, 0xF4, 5 , 1, 'lowreducertemp'     , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.lowreducertemp'     , 0, NULL, 'N0', NULL, 0),
  (271, 0xF4, 6 , 1, 'rpmover'            , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.rpmover'            , 0, NULL, 'N0', NULL, 0),
  (272, 0xF4, 7 , 1, 'badconditions2gas'  , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.badconditions2gas'  , 0, NULL, 'N0', NULL, 0),
  (273, 0xF4, 8 , 1, 'gasoffpermanently'  , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.gasoffpermanently'  , 0, NULL, 'N0', NULL, 0),
  (274, 0xF4, 9 , 1, 'lowvoltage'         , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.lowvoltage'         , 0, NULL, 'N0', NULL, 0),
  (275, 0xF4, 10, 1, 'highreducerpressure', 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.highreducerpressure', 0, NULL, 'N0', NULL, 0),
  (276, 0xF4, 11, 1, 'servicetimesoon'    , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.servicetimesoon'    , 0, NULL, 'N0', NULL, 0),
  (277, 0xF4, 12, 1, 'lowgastemperature'  , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.lowgastemperature'  , 0, NULL, 'N0', NULL, 0),
  (278, 0xF4, 13, 1, 'servicetime'        , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.servicetime'        , 0, NULL, 'N0', NULL, 0),
  (279, 0xF4, 14, 1, 'UnknownError'       , 0, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.unknownerror'       , 0, NULL, 'N0', NULL, 0);

INSERT INTO "EcuParameter" (Id, Command, "Index", Size, "Key", Value, Divider, Minimum, Maximum, Warning, IsExpertMode, Parentid, Payload, "Group", Title, Type, Icon, StringFormat, Tooltip, FVersion) VALUES
  (280, 0xF5, 0 , 1, 'gasleakage'         , 1, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.gasleakage'         , 0, NULL, 'N0', NULL, 0),
  (281, 0xF5, 1 , 1, 'eeprom'             , 1, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.eeprom'             , 0, NULL, 'N0', NULL, 0),
  (282, 0xF5, 2 , 1, 'mapconnection'      , 1, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.mapconnection'      , 0, NULL, 'N0', NULL, 0),
  (283, 0xF5, 3 , 1, 'pultconnection'     , 1, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.pultconnection'     , 0, NULL, 'N0', NULL, 0),
  (284, 0xF5, 4 , 1, 'lowreducerpressure' , 1, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.lowreducerpressure' , 0, NULL, 'N0', NULL, 0),
  (285, 0xF5, 5 , 1, 'lowreducertemp'     , 1, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.lowreducertemp'     , 0, NULL, 'N0', NULL, 0),
  (286, 0xF5, 6 , 1, 'rpmover'            , 1, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.rpmover'            , 0, NULL, 'N0', NULL, 0),
  (287, 0xF5, 7 , 1, 'badconditions2gas'  , 1, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.badconditions2gas'  , 0, NULL, 'N0', NULL, 0),
  (288, 0xF5, 8 , 1, 'gasoffpermanently'  , 1, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.gasoffpermanently'  , 0, NULL, 'N0', NULL, 0),
  (289, 0xF5, 9 , 1, 'lowvoltage'         , 1, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.lowvoltage'         , 0, NULL, 'N0', NULL, 0),
  (290, 0xF5, 10, 1, 'highreducerpressure', 1, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.highreducerpressure', 0, NULL, 'N0', NULL, 0),
  (291, 0xF5, 11, 1, 'servicetimesoon'    , 1, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.servicetimesoon'    , 0, NULL, 'N0', NULL, 0),
  (292, 0xF5, 12, 1, 'lowgastemperature'  , 1, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.lowgastemperature'  , 0, NULL, 'N0', NULL, 0),
  (293, 0xF5, 13, 1, 'servicetime'        , 1, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.servicetime'        , 0, NULL, 'N0', NULL, 0),
  (294, 0xF5, 14, 1, 'UnknownError'       , 1, 0, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.unknownerror'       , 0, NULL, 'N0', NULL, 0);

-- 0x1B ReadMapCells / ReadFastMap / Gasman3Bytes / Andronic_Params: the 16 x 16 map cells
-- map42..map297 (ConfigurationViewModel: table column CellN -> "map{41 + N}"), -50..50, 1 byte.
-- Paged: 16 pages of 16 cells in Id order, payload [page 1..16] (CalibrationSelectionViewModel,
-- EcuChangesViewModel, GetCurrentSettings); Index relative to the page, page payload 16 bytes.
INSERT INTO "EcuParameter" (Id, Command, "Index", Size, "Key", Value, Divider, Minimum, Maximum, Warning, IsExpertMode, Parentid, Payload, "Group", Title, Type, Icon, StringFormat, Tooltip, FVersion)
WITH RECURSIVE cell(n) AS (SELECT 0 UNION ALL SELECT n + 1 FROM cell WHERE n < 255)
SELECT 295 + n, 0x1B, n % 16, 1, 'map' || (42 + n), 0, 0, 0, 0, 0,
       0, NULL, NULL, 'title.mapcalibration', 'title.map' || (42 + n), 0, NULL, 'N0', NULL, 0
FROM cell;

-- 0x13 Read_Collected_Petrol_Points / Reset_Collected_Petrol_Points: collected petrol points,
-- 16 rows of 16 cells, u16 (read unsigned). Paged by row, payload [row 1..16] (006
-- AdaptationViewModel, Id order); Index relative to the row, row payload 32 bytes. No key is named
-- by the code: the keys are numbered like its "adapt_deviation_map{42 + i}" cells (AdaptationViewModel).
-- Function version 5.
INSERT INTO "EcuParameter" (Id, Command, "Index", Size, "Key", Value, Divider, Minimum, Maximum, Warning, IsExpertMode, Parentid, Payload, "Group", Title, Type, Icon, StringFormat, Tooltip, FVersion)
WITH RECURSIVE cell(n) AS (SELECT 0 UNION ALL SELECT n + 1 FROM cell WHERE n < 255)
SELECT 551 + n, 0x13, (n % 16) * 2, 2, 'adapt_petrol_map' || (42 + n), 0, 0, 0, 0, 0,
       0, NULL, NULL, 'title.mapadaptation', 'title.adapt_petrol_map' || (42 + n), 0, NULL, 'N0', NULL, 5
FROM cell;

-- 0x14 Read_Collected_Gas_Points / Reset_Collected_Gas_Points: collected gas points, same layout
-- as 0x13 (2 bytes, paged by row). Function version 5.
INSERT INTO "EcuParameter" (Id, Command, "Index", Size, "Key", Value, Divider, Minimum, Maximum, Warning, IsExpertMode, Parentid, Payload, "Group", Title, Type, Icon, StringFormat, Tooltip, FVersion)
WITH RECURSIVE cell(n) AS (SELECT 0 UNION ALL SELECT n + 1 FROM cell WHERE n < 255)
SELECT 807 + n, 0x14, (n % 16) * 2, 2, 'adapt_gas_map' || (42 + n), 0, 0, 0, 0, 0,
       0, NULL, NULL, 'title.mapadaptation', 'title.adapt_gas_map' || (42 + n), 0, NULL, 'N0', NULL, 5
FROM cell;

-- 0x21 Read_Correction_Table / Write_Correction_Table / Reset_Correction_Table: adaptation
-- correction table, 1 byte (read unsigned): bit 7 = locked, bits 0-6 = correction + 51
-- (CorrectionMapRowCell), so the default 51 is 0 % (AdaptationViewModel counts cells != 51 as
-- filled). Paged by row, payload [row 1..16]; row payload 16 bytes. Function version 5.
INSERT INTO "EcuParameter" (Id, Command, "Index", Size, "Key", Value, Divider, Minimum, Maximum, Warning, IsExpertMode, Parentid, Payload, "Group", Title, Type, Icon, StringFormat, Tooltip, FVersion)
WITH RECURSIVE cell(n) AS (SELECT 0 UNION ALL SELECT n + 1 FROM cell WHERE n < 255)
SELECT 1063 + n, 0x21, n % 16, 1, 'adapt_correction_map' || (42 + n), 51, 0, 0, 0, 0,
       0, NULL, NULL, 'title.mapadaptation', 'title.adapt_correction_map' || (42 + n), 0, NULL, 'N0', NULL, 5
FROM cell;

-- Documentation screen (DocumentationService): Type 1 = document (File opened relative to the
-- program's folder), 2 = link (absolute URL), 3 = FAQ (Title = question, Description = answer),
-- each list in Order; a NULL Language shows the row in every language.
INSERT INTO "Document" (Id, "Order", File, Image, Title, Description, Type, Language) VALUES
(1, 1, 'Documentation/HotKeys.txt', NULL, 'Hot keys', 'Keyboard shortcuts of the program', 1, NULL),
(2, 1, 'https://dotnet.microsoft.com/download/dotnet-framework/net48', NULL, '.NET Framework 4.8', 'Runtime the program needs', 2, NULL),
(3, 1, NULL, NULL, 'The unit is not found.', 'Check the cable, set the default port on the Settings screen, then use Connection > Connect (Ctrl+C). The default port is tried first, then every other serial port.', 3, NULL),
(4, 2, NULL, NULL, 'Where are the logs?', 'In the logs folder beside the program, one file per day.', 3, NULL);

-- ---------------------------------------------------------------------------------------------
-- Model-map (adaptation) settings lookup lists (ParameterTypeService.MM*, read by
-- ModelMapSettingsViewModel and AdaptationViewModel): the choices of the settings of 0x22 and of
-- the collection times of 0x23, matched on Value. Where ToString translates the row with Id 1
-- ("off") or Id 15 ("always"), Title is a translation key. Times in hours, RPM in hundreds.
-- The defaults the code picks must exist: tolerance Value 10, maximum correction Value 25.
-- Car: the vehicle catalogue of the driver profile (CarMakeService: makes, models, modifications).
-- ---------------------------------------------------------------------------------------------
CREATE TABLE "MMStabilityTimes" (
"Id" integer primary key autoincrement not null ,
"Value" integer ,
"Title" varchar ,
"SortId" integer ,
"IsActive" integer ,
"IsEnabled" integer );

CREATE TABLE "MMMinTemperature" (
"Id" integer primary key autoincrement not null ,
"Value" integer ,
"Title" varchar );

CREATE TABLE "MMCollectDelayTime" (
"Id" integer primary key autoincrement not null ,
"Value" integer ,
"Title" varchar );

CREATE TABLE "MMCollectAvgAcc" (
"Id" integer primary key autoincrement not null ,
"Value" integer ,
"Title" varchar );

CREATE TABLE "MMRPM" (
"Id" integer primary key autoincrement not null ,
"Value" integer ,
"Title" varchar ,
"EnabledOnMin" integer ,
"EnabledOnMax" integer );

CREATE TABLE "MMAdaptivityMethod" (
"Id" integer primary key autoincrement not null ,
"Value" integer ,
"Title" varchar ,
"SortId" integer ,
"IsActive" integer ,
"IsExpert" integer );

CREATE TABLE "MMAdaptivityTolerance" (
"Id" integer primary key autoincrement not null ,
"Value" integer ,
"Title" varchar ,
"Percentage" integer );

CREATE TABLE "MMAdaptivityMaxCorrection" (
"Id" integer primary key autoincrement not null ,
"Value" integer ,
"Title" varchar );

CREATE TABLE "MMPointsCollectionTime" (
"Id" integer primary key autoincrement not null ,
"Value" integer ,
"Title" varchar );

CREATE TABLE "MMGasMapAndAdaptivityTime" (
"Id" integer primary key autoincrement not null ,
"Value" integer ,
"Title" varchar );

CREATE TABLE "MMPetrolMapCollectTime" (
"Id" integer primary key autoincrement not null ,
"Value" integer ,
"Title" varchar );

CREATE TABLE "MMAdaptationTime" (
"Id" integer primary key autoincrement not null ,
"Value" integer ,
"Title" varchar );

CREATE TABLE "MMPetrolMapAutoLock" (
"Id" integer primary key autoincrement not null ,
"Value" integer ,
"Title" varchar );

CREATE TABLE "MMAdaptationType" (
"Id" integer primary key autoincrement not null ,
"Value" integer ,
"Title" varchar );

CREATE TABLE "Car" (
"Id" integer primary key autoincrement not null ,
"Makeid" integer ,
"Make" varchar ,
"Modelid" integer ,
"Model" varchar ,
"ModelFrom" float ,
"ModelTo" float ,
"Modification" varchar ,
"ModificationFrom" float ,
"ModificationTo" float ,
"Powerkw" integer ,
"Powerhp" integer ,
"Displacementcc" integer ,
"Displacementltr" float ,
"Cylinders" integer );

INSERT INTO "MMStabilityTimes" (Id, Value, Title, SortId, IsActive, IsEnabled) VALUES
  (1, 1, '1 s', 1, 1, 1), (2, 2, '2 s', 2, 1, 1), (3, 3, '3 s', 3, 1, 1), (4, 5, '5 s', 4, 1, 1);

INSERT INTO "MMMinTemperature" (Id, Value, Title) VALUES
  (1, 20, '20 C'), (2, 30, '30 C'), (3, 40, '40 C'), (4, 50, '50 C');

INSERT INTO "MMCollectDelayTime" (Id, Value, Title) VALUES
  (1, 1, '1 s'), (2, 2, '2 s'), (3, 3, '3 s'), (4, 5, '5 s');

-- Shown as the number (a NULL Title adds no unit).
INSERT INTO "MMCollectAvgAcc" (Id, Value, Title) VALUES
  (1, 2, NULL), (2, 4, NULL), (3, 8, NULL), (4, 16, NULL);

INSERT INTO "MMRPM" (Id, Value, Title, EnabledOnMin, EnabledOnMax) VALUES
  (1, 6, '600', 1, 0), (2, 8, '800', 1, 0), (3, 10, '1000', 1, 1), (4, 20, '2000', 1, 1),
  (5, 30, '3000', 0, 1), (6, 40, '4000', 0, 1), (7, 60, '6000', 0, 1);

-- Id is the method id published as AppView.AdaptationMethodId, so it equals Value.
INSERT INTO "MMAdaptivityMethod" (Id, Value, Title, SortId, IsActive, IsExpert) VALUES
  (1, 1, 'label.adaptivitymethod1', 1, 1, 0), (2, 2, 'label.adaptivitymethod2', 2, 1, 0),
  (3, 3, 'label.adaptivitymethod3', 3, 1, 1);

INSERT INTO "MMAdaptivityTolerance" (Id, Value, Title, Percentage) VALUES
  (1, 5, '5 %', 5), (2, 10, '10 %', 10), (3, 15, '15 %', 15), (4, 20, '20 %', 20);

INSERT INTO "MMAdaptivityMaxCorrection" (Id, Value, Title) VALUES
  (1, 0, 'label.setoff'), (2, 10, '10 %'), (3, 25, '25 %'), (4, 50, '50 %');

INSERT INTO "MMPointsCollectionTime" (Id, Value, Title) VALUES
  (1, 0, 'label.setoff'), (2, 1, '1 h'), (3, 2, '2 h'), (4, 4, '4 h'), (5, 8, '8 h');

INSERT INTO "MMGasMapAndAdaptivityTime" (Id, Value, Title) VALUES
  (1, 0, 'label.setoff'), (2, 1, '1 h'), (3, 2, '2 h'), (4, 4, '4 h'), (5, 8, '8 h'), (15, 255, 'label.ualways');

INSERT INTO "MMPetrolMapCollectTime" (Id, Value, Title) VALUES
  (1, 0, 'label.setoff'), (2, 1, '1 h'), (3, 2, '2 h'), (4, 4, '4 h'), (5, 8, '8 h');

INSERT INTO "MMAdaptationTime" (Id, Value, Title) VALUES
  (1, 1, '1 h'), (2, 2, '2 h'), (3, 4, '4 h'), (4, 8, '8 h'), (15, 255, 'label.ualways');

-- Shown as the number (no Title).
INSERT INTO "MMPetrolMapAutoLock" (Id, Value, Title) VALUES
  (1, 0, NULL), (2, 1, NULL), (3, 2, NULL), (4, 3, NULL);

INSERT INTO "MMAdaptationType" (Id, Value, Title) VALUES
  (1, 0, 'label.adaptationtype0'), (2, 1, 'label.adaptationtype1');

INSERT INTO "Car" (Id, Makeid, Make, Modelid, Model, ModelFrom, ModelTo, Modification, ModificationFrom, ModificationTo, Powerkw, Powerhp, Displacementcc, Displacementltr, Cylinders) VALUES
  (1, 1, 'Audi', 1, 'A4', 2007, 2015, '1.8 TFSI', 2007, 2015, 118, 160, 1798, 1.8, 4),
  (2, 1, 'Audi', 1, 'A4', 2007, 2015, '2.0 TFSI', 2008, 2015, 155, 211, 1984, 2.0, 4),
  (3, 2, 'Skoda', 2, 'Octavia', 2004, 2013, '1.6 MPI', 2004, 2013, 75, 102, 1595, 1.6, 4),
  (4, 3, 'Toyota', 3, 'Camry', 2011, 2017, '2.5', 2011, NULL, 133, 181, 2494, 2.5, 4);
-- Diagnostic lookups (004 OscillographViewModel through ParameterTypeService)
--   OscWidgetsInfo  Aura.Core.Models.OscWidgetsInfo  oscillograph lines: colour (Hex), title, legend order
--   LambdaType      Aura.Core.Models.LambdaType      lambda sensor types: Id = the lambda_type value (0x0A)
-- ---------------------------------------------------------------------------------------------

CREATE TABLE "OscWidgetsInfo" (
"Id" integer primary key autoincrement not null ,
"Key" varchar ,
"Hex" varchar ,
"Title" varchar ,
"SortId" integer );

CREATE TABLE "LambdaType" (
"Id" integer primary key autoincrement not null ,
"Value" integer ,
"OscValue" integer ,
"Title" varchar ,
"SortId" integer ,
"IsActive" integer );

-- One row per plotted key that is not an injector (SetParameters: a key without a row is drawn
-- white with SortId 99); the injector lines take the colour of gasavg / fuelavg, which must exist.
-- SortId orders the legend and the F1..Fn keys; Title is a translation key.
INSERT INTO "OscWidgetsInfo" (Id, "Key", Hex, Title, SortId) VALUES
(1,  'rpm',           '#2ecc71', 'title.rpm',          1),
(2,  'lambda',        '#f1c40f', 'title.lambda',       2),
(3,  'presscol',      '#3498db', 'title.presscol',     3),
(4,  'pressvap',      '#9b59b6', 'title.pressvap',     4),
(5,  'diffpress',     '#1abc9c', 'label.diffpress',    5),
(6,  'tempvap',       '#e67e22', 'title.tempvap',      6),
(7,  'tempgas',       '#e74c3c', 'title.tempgas',      7),
(8,  'volt',          '#7f8c8d', 'title.volt',         8),
(9,  'gasavg',        '#2196F3', 'label.gasms',        9),
(10, 'fuelavg',       '#d35400', 'label.fuelms',       10),
(11, 'gastank_level', '#CDDC39', 'title.gastanklevel', 11);

-- The lambda axis of the oscillograph runs to OscValue * 10 and is labelled up to OscValue, the
-- sensor's top voltage; the row whose Id equals lambda_type (default 0) is taken.
INSERT INTO "LambdaType" (Id, Value, OscValue, Title, SortId, IsActive) VALUES
(0, 0, 1, '0-1 V', 1, 1),
(1, 1, 5, '0-5 V', 2, 1);

-- ---------------------------------------------------------------------------------------------
-- Configuration and sensors steps (006 ConfigurationViewModel, SensorsStepViewModel through
-- ParameterTypeService; also ReportPageModel, EcuChangesViewModel, CorrectionViewModel,
-- AdaptationViewModel, DriverProfileService and 002 EcuControlService.GetInjectorModel):
--   GasInjector        the injector catalogue; valve_type (0x08) is its Id. Choosing a type writes
--                      its fields to 0x08, its map (MapTableId) to 0x19/0x1A/0x1B and its
--                      temperature correction (CorrectionTableId) to 0x0F.
--   MapTable           16 x 16 map cells: CellN -> parameter map{41 + N} (0x1B), -50..50 %.
--   MapTableColumns    column headers of a map (MapTableId): ColN -> mapN (0x19), raw (7 = 700 rpm).
--   MapTableRows       row headers of a map (MapTableId): RowN -> map{16 + N} (0x1A), raw (10 = 1.0 ms).
--   CorrectionTable    Id 1: the temperature axis (Temp1..16 of 0x0F, degrees C) shared by every
--                      injector; the others: an injector's corrections in % (Tempcorr1..16).
--   GasType, EngineType, MapType, RpmDivisorType, SignalWireType, GasLevelSensorType: the choices
--                      of gas_type, engine_type (0x08), map_type, rpm_divisor, signal_wire,
--                      level_sensor_type (0x0A). The code matches them on Id in one place and on
--                      Value in another, so Id = Value; the default of each (0) has its row.
--   ExtraImpulsType, ExtraInfluenceType, ConditionDelayTime, DelayTimesAfterReductor,
--   FuelOverlapCounter: the choices of extra_impuls, extra_influence (0x08), condition_delay_time,
--                      delaytimeafterreducer, fueloverlap (0x09), matched on Value; the row with
--                      Id 1 is "off" and its Title a translation key (ToString translates it).
--   InjectionTypes     injection types (Title a translation key).
--   RpmSensitivityTable rpm_sensitivity choices: OldByte is rpm_sensitivity (Value x 10), NewByte
--                      RPM_Sensitivity2 (function version 5); rows without FwVersion are offered to
--                      every unit. OldByte 7 / NewByte 1 (0.7) is the code's fallback and default.
-- ---------------------------------------------------------------------------------------------
CREATE TABLE "GasInjector" (
"Id" integer primary key autoincrement not null ,
"Title" varchar ,
"Image" varchar ,
"MinImpuls" integer ,
"MaxImpuls" integer ,
"StartImpuls" float ,
"Freq" integer ,
"Duty" integer ,
"StaticFlowSlpm" float ,
"StaticFlowSlope" float ,
"CorrectionTableId" integer ,
"MapTableId" integer ,
"JetCoefficientMin" integer ,
"JetCoefficientMax" integer ,
"TankSize" integer ,
"InjectorSlope" float ,
"SortId" integer ,
"ValveVersion" integer ,
"VoltageLevel" integer ,
"VoltageInfluence" float ,
"VoltageInfluenceMin" float ,
"VoltageInfluenceMax" float ,
"IsActive" integer ,
"IsVisible" integer );
CREATE INDEX "GasInjector_CorrectionTableId" on "GasInjector"("CorrectionTableId");
CREATE INDEX "GasInjector_MapTableId" on "GasInjector"("MapTableId");

CREATE TABLE "CorrectionTable" (
"Id" integer primary key autoincrement not null ,
"Col1" integer ,
"Col2" integer ,
"Col3" integer ,
"Col4" integer ,
"Col5" integer ,
"Col6" integer ,
"Col7" integer ,
"Col8" integer ,
"Col9" integer ,
"Col10" integer ,
"Col11" integer ,
"Col12" integer ,
"Col13" integer ,
"Col14" integer ,
"Col15" integer ,
"Col16" integer );

CREATE TABLE "MapTable" (
"Id" integer primary key autoincrement not null ,
"Cell1" integer ,
"Cell2" integer ,
"Cell3" integer ,
"Cell4" integer ,
"Cell5" integer ,
"Cell6" integer ,
"Cell7" integer ,
"Cell8" integer ,
"Cell9" integer ,
"Cell10" integer ,
"Cell11" integer ,
"Cell12" integer ,
"Cell13" integer ,
"Cell14" integer ,
"Cell15" integer ,
"Cell16" integer ,
"Cell17" integer ,
"Cell18" integer ,
"Cell19" integer ,
"Cell20" integer ,
"Cell21" integer ,
"Cell22" integer ,
"Cell23" integer ,
"Cell24" integer ,
"Cell25" integer ,
"Cell26" integer ,
"Cell27" integer ,
"Cell28" integer ,
"Cell29" integer ,
"Cell30" integer ,
"Cell31" integer ,
"Cell32" integer ,
"Cell33" integer ,
"Cell34" integer ,
"Cell35" integer ,
"Cell36" integer ,
"Cell37" integer ,
"Cell38" integer ,
"Cell39" integer ,
"Cell40" integer ,
"Cell41" integer ,
"Cell42" integer ,
"Cell43" integer ,
"Cell44" integer ,
"Cell45" integer ,
"Cell46" integer ,
"Cell47" integer ,
"Cell48" integer ,
"Cell49" integer ,
"Cell50" integer ,
"Cell51" integer ,
"Cell52" integer ,
"Cell53" integer ,
"Cell54" integer ,
"Cell55" integer ,
"Cell56" integer ,
"Cell57" integer ,
"Cell58" integer ,
"Cell59" integer ,
"Cell60" integer ,
"Cell61" integer ,
"Cell62" integer ,
"Cell63" integer ,
"Cell64" integer ,
"Cell65" integer ,
"Cell66" integer ,
"Cell67" integer ,
"Cell68" integer ,
"Cell69" integer ,
"Cell70" integer ,
"Cell71" integer ,
"Cell72" integer ,
"Cell73" integer ,
"Cell74" integer ,
"Cell75" integer ,
"Cell76" integer ,
"Cell77" integer ,
"Cell78" integer ,
"Cell79" integer ,
"Cell80" integer ,
"Cell81" integer ,
"Cell82" integer ,
"Cell83" integer ,
"Cell84" integer ,
"Cell85" integer ,
"Cell86" integer ,
"Cell87" integer ,
"Cell88" integer ,
"Cell89" integer ,
"Cell90" integer ,
"Cell91" integer ,
"Cell92" integer ,
"Cell93" integer ,
"Cell94" integer ,
"Cell95" integer ,
"Cell96" integer ,
"Cell97" integer ,
"Cell98" integer ,
"Cell99" integer ,
"Cell100" integer ,
"Cell101" integer ,
"Cell102" integer ,
"Cell103" integer ,
"Cell104" integer ,
"Cell105" integer ,
"Cell106" integer ,
"Cell107" integer ,
"Cell108" integer ,
"Cell109" integer ,
"Cell110" integer ,
"Cell111" integer ,
"Cell112" integer ,
"Cell113" integer ,
"Cell114" integer ,
"Cell115" integer ,
"Cell116" integer ,
"Cell117" integer ,
"Cell118" integer ,
"Cell119" integer ,
"Cell120" integer ,
"Cell121" integer ,
"Cell122" integer ,
"Cell123" integer ,
"Cell124" integer ,
"Cell125" integer ,
"Cell126" integer ,
"Cell127" integer ,
"Cell128" integer ,
"Cell129" integer ,
"Cell130" integer ,
"Cell131" integer ,
"Cell132" integer ,
"Cell133" integer ,
"Cell134" integer ,
"Cell135" integer ,
"Cell136" integer ,
"Cell137" integer ,
"Cell138" integer ,
"Cell139" integer ,
"Cell140" integer ,
"Cell141" integer ,
"Cell142" integer ,
"Cell143" integer ,
"Cell144" integer ,
"Cell145" integer ,
"Cell146" integer ,
"Cell147" integer ,
"Cell148" integer ,
"Cell149" integer ,
"Cell150" integer ,
"Cell151" integer ,
"Cell152" integer ,
"Cell153" integer ,
"Cell154" integer ,
"Cell155" integer ,
"Cell156" integer ,
"Cell157" integer ,
"Cell158" integer ,
"Cell159" integer ,
"Cell160" integer ,
"Cell161" integer ,
"Cell162" integer ,
"Cell163" integer ,
"Cell164" integer ,
"Cell165" integer ,
"Cell166" integer ,
"Cell167" integer ,
"Cell168" integer ,
"Cell169" integer ,
"Cell170" integer ,
"Cell171" integer ,
"Cell172" integer ,
"Cell173" integer ,
"Cell174" integer ,
"Cell175" integer ,
"Cell176" integer ,
"Cell177" integer ,
"Cell178" integer ,
"Cell179" integer ,
"Cell180" integer ,
"Cell181" integer ,
"Cell182" integer ,
"Cell183" integer ,
"Cell184" integer ,
"Cell185" integer ,
"Cell186" integer ,
"Cell187" integer ,
"Cell188" integer ,
"Cell189" integer ,
"Cell190" integer ,
"Cell191" integer ,
"Cell192" integer ,
"Cell193" integer ,
"Cell194" integer ,
"Cell195" integer ,
"Cell196" integer ,
"Cell197" integer ,
"Cell198" integer ,
"Cell199" integer ,
"Cell200" integer ,
"Cell201" integer ,
"Cell202" integer ,
"Cell203" integer ,
"Cell204" integer ,
"Cell205" integer ,
"Cell206" integer ,
"Cell207" integer ,
"Cell208" integer ,
"Cell209" integer ,
"Cell210" integer ,
"Cell211" integer ,
"Cell212" integer ,
"Cell213" integer ,
"Cell214" integer ,
"Cell215" integer ,
"Cell216" integer ,
"Cell217" integer ,
"Cell218" integer ,
"Cell219" integer ,
"Cell220" integer ,
"Cell221" integer ,
"Cell222" integer ,
"Cell223" integer ,
"Cell224" integer ,
"Cell225" integer ,
"Cell226" integer ,
"Cell227" integer ,
"Cell228" integer ,
"Cell229" integer ,
"Cell230" integer ,
"Cell231" integer ,
"Cell232" integer ,
"Cell233" integer ,
"Cell234" integer ,
"Cell235" integer ,
"Cell236" integer ,
"Cell237" integer ,
"Cell238" integer ,
"Cell239" integer ,
"Cell240" integer ,
"Cell241" integer ,
"Cell242" integer ,
"Cell243" integer ,
"Cell244" integer ,
"Cell245" integer ,
"Cell246" integer ,
"Cell247" integer ,
"Cell248" integer ,
"Cell249" integer ,
"Cell250" integer ,
"Cell251" integer ,
"Cell252" integer ,
"Cell253" integer ,
"Cell254" integer ,
"Cell255" integer ,
"Cell256" integer );

CREATE TABLE "MapTableColumns" (
"Id" integer primary key autoincrement not null ,
"MapTableId" integer ,
"Col1" integer ,
"Col2" integer ,
"Col3" integer ,
"Col4" integer ,
"Col5" integer ,
"Col6" integer ,
"Col7" integer ,
"Col8" integer ,
"Col9" integer ,
"Col10" integer ,
"Col11" integer ,
"Col12" integer ,
"Col13" integer ,
"Col14" integer ,
"Col15" integer ,
"Col16" integer );
CREATE INDEX "MapTableColumns_MapTableId" on "MapTableColumns"("MapTableId");

CREATE TABLE "MapTableRows" (
"Id" integer primary key autoincrement not null ,
"MapTableId" integer ,
"Row1" integer ,
"Row2" integer ,
"Row3" integer ,
"Row4" integer ,
"Row5" integer ,
"Row6" integer ,
"Row7" integer ,
"Row8" integer ,
"Row9" integer ,
"Row10" integer ,
"Row11" integer ,
"Row12" integer ,
"Row13" integer ,
"Row14" integer ,
"Row15" integer ,
"Row16" integer );
CREATE INDEX "MapTableRows_MapTableId" on "MapTableRows"("MapTableId");

CREATE TABLE "GasType" (
"Id" integer primary key autoincrement not null ,
"Value" integer ,
"Title" varchar ,
"SortId" integer ,
"IsActive" integer );

CREATE TABLE "EngineType" (
"Id" integer primary key autoincrement not null ,
"Value" integer ,
"Title" varchar ,
"SortId" integer ,
"IsActive" integer );

CREATE TABLE "ExtraImpulsType" (
"Id" integer primary key autoincrement not null ,
"Value" integer ,
"Title" varchar ,
"SortId" integer ,
"IsActive" integer );

CREATE TABLE "ExtraInfluenceType" (
"Id" integer primary key autoincrement not null ,
"Value" integer ,
"Title" varchar ,
"SortId" integer ,
"IsActive" integer );

CREATE TABLE "InjectionTypes" (
"Id" integer primary key autoincrement not null ,
"Value" integer ,
"Title" varchar ,
"SortId" integer ,
"IsActive" integer ,
"IsExpert" integer ,
"IsVisible" integer );

CREATE TABLE "ConditionDelayTime" (
"Id" integer primary key autoincrement not null ,
"Value" integer ,
"Title" varchar ,
"SortId" integer ,
"IsActive" integer );

CREATE TABLE "DelayTimesAfterReductor" (
"Id" integer primary key autoincrement not null ,
"Value" integer ,
"Title" varchar ,
"SortId" integer ,
"IsActive" integer );

CREATE TABLE "FuelOverlapCounter" (
"Id" integer primary key autoincrement not null ,
"Value" integer ,
"Title" varchar ,
"SortId" integer ,
"IsActive" integer );

CREATE TABLE "GasLevelSensorType" (
"Id" integer primary key autoincrement not null ,
"ValueHH" integer ,
"ValueHM" integer ,
"ValueMM" integer ,
"ValueML" integer ,
"ValueLL" integer ,
"Sensor_param" integer ,
"Title" varchar ,
"SortId" integer ,
"IsActive" integer );

CREATE TABLE "SignalWireType" (
"Id" integer primary key autoincrement not null ,
"Value" integer ,
"Title" varchar ,
"SortId" integer ,
"IsActive" integer );

CREATE TABLE "RpmDivisorType" (
"Id" integer primary key autoincrement not null ,
"Value" integer ,
"Title" varchar ,
"SortId" integer ,
"IsActive" integer );

CREATE TABLE "MapType" (
"Id" integer primary key autoincrement not null ,
"Value" integer ,
"Title" varchar ,
"SortId" integer ,
"IsActive" integer );

CREATE TABLE "RpmSensitivityTable" (
"Id" integer primary key autoincrement not null ,
"Value" float ,
"OldByte" integer ,
"NewByte" integer ,
"FwVersion" integer ,
"IsActive" integer );

-- Two injector types. MinImpuls is valve_min_impuls_time raw (0.1 ms), StartImpuls us, Freq Hz,
-- Duty %; StaticFlowSlpm, StaticFlowSlope, InjectorSlope and VoltageInfluence are written times
-- the parameter's Divider (100). TankSize: seconds for a 45 l tank (the reference-time tooltip).
INSERT INTO "GasInjector" (Id, Title, Image, MinImpuls, MaxImpuls, StartImpuls, Freq, Duty, StaticFlowSlpm, StaticFlowSlope, CorrectionTableId, MapTableId, JetCoefficientMin, JetCoefficientMax, TankSize, InjectorSlope, SortId, ValveVersion, VoltageLevel, VoltageInfluence, VoltageInfluenceMin, VoltageInfluenceMax, IsActive, IsVisible) VALUES
  (1, 'Injector A, 2 Ohm', NULL, 25, 30, 1500, 2000, 50, 120, 1.5, 2, 1, 80, 120, 10800, 1.2, 1, 1, 12, 1.0, 0.1, 3.5, 1, 1),
  (2, 'Injector B, 3 Ohm', NULL, 30, 30, 1800, 2000, 40, 150, 1.8, 3, 2, 90, 130, 10800, 1.5, 2, 1, 12, 1.2, 0.1, 3.5, 1, 1);

INSERT INTO "CorrectionTable" (Id, Col1, Col2, Col3, Col4, Col5, Col6, Col7, Col8, Col9, Col10, Col11, Col12, Col13, Col14, Col15, Col16) VALUES
  (1, 0  , 8 , 16, 24, 32, 40, 48, 56, 64, 72, 80, 88, 96, 104, 112, 120),
  (2, -5 , -4, -3, -2, -1, 0 , 1 , 2 , 3 , 4 , 5 , 6 , 7 , 8  , 9  , 10 ),
  (3, -10, -8, -6, -4, -2, 0 , 2 , 4 , 6 , 8 , 10, 12, 14, 16 , 18 , 20 );

-- Map 1: no correction; map 2: +5 % in every cell.
INSERT INTO "MapTable" (Id, Cell1, Cell2, Cell3, Cell4, Cell5, Cell6, Cell7, Cell8, Cell9, Cell10, Cell11, Cell12, Cell13, Cell14, Cell15, Cell16, Cell17, Cell18, Cell19, Cell20, Cell21, Cell22, Cell23, Cell24, Cell25, Cell26, Cell27, Cell28, Cell29, Cell30, Cell31, Cell32, Cell33, Cell34, Cell35, Cell36, Cell37, Cell38, Cell39, Cell40, Cell41, Cell42, Cell43, Cell44, Cell45, Cell46, Cell47, Cell48, Cell49, Cell50, Cell51, Cell52, Cell53, Cell54, Cell55, Cell56, Cell57, Cell58, Cell59, Cell60, Cell61, Cell62, Cell63, Cell64, Cell65, Cell66, Cell67, Cell68, Cell69, Cell70, Cell71, Cell72, Cell73, Cell74, Cell75, Cell76, Cell77, Cell78, Cell79, Cell80, Cell81, Cell82, Cell83, Cell84, Cell85, Cell86, Cell87, Cell88, Cell89, Cell90, Cell91, Cell92, Cell93, Cell94, Cell95, Cell96, Cell97, Cell98, Cell99, Cell100, Cell101, Cell102, Cell103, Cell104, Cell105, Cell106, Cell107, Cell108, Cell109, Cell110, Cell111, Cell112, Cell113, Cell114, Cell115, Cell116, Cell117, Cell118, Cell119, Cell120, Cell121, Cell122, Cell123, Cell124, Cell125, Cell126, Cell127, Cell128, Cell129, Cell130, Cell131, Cell132, Cell133, Cell134, Cell135, Cell136, Cell137, Cell138, Cell139, Cell140, Cell141, Cell142, Cell143, Cell144, Cell145, Cell146, Cell147, Cell148, Cell149, Cell150, Cell151, Cell152, Cell153, Cell154, Cell155, Cell156, Cell157, Cell158, Cell159, Cell160, Cell161, Cell162, Cell163, Cell164, Cell165, Cell166, Cell167, Cell168, Cell169, Cell170, Cell171, Cell172, Cell173, Cell174, Cell175, Cell176, Cell177, Cell178, Cell179, Cell180, Cell181, Cell182, Cell183, Cell184, Cell185, Cell186, Cell187, Cell188, Cell189, Cell190, Cell191, Cell192, Cell193, Cell194, Cell195, Cell196, Cell197, Cell198, Cell199, Cell200, Cell201, Cell202, Cell203, Cell204, Cell205, Cell206, Cell207, Cell208, Cell209, Cell210, Cell211, Cell212, Cell213, Cell214, Cell215, Cell216, Cell217, Cell218, Cell219, Cell220, Cell221, Cell222, Cell223, Cell224, Cell225, Cell226, Cell227, Cell228, Cell229, Cell230, Cell231, Cell232, Cell233, Cell234, Cell235, Cell236, Cell237, Cell238, Cell239, Cell240, Cell241, Cell242, Cell243, Cell244, Cell245, Cell246, Cell247, Cell248, Cell249, Cell250, Cell251, Cell252, Cell253, Cell254, Cell255, Cell256) VALUES
  (1,
   0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0,
   0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0,
   0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0,
   0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0,
   0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0,
   0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0,
   0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0,
   0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0,
   0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0,
   0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0,
   0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0,
   0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0,
   0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0,
   0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0,
   0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0,
   0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (2,
   5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5,
   5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5,
   5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5,
   5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5,
   5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5,
   5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5,
   5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5,
   5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5,
   5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5,
   5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5,
   5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5,
   5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5,
   5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5,
   5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5,
   5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5,
   5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5);

INSERT INTO "MapTableColumns" (Id, MapTableId, Col1, Col2, Col3, Col4, Col5, Col6, Col7, Col8, Col9, Col10, Col11, Col12, Col13, Col14, Col15, Col16) VALUES
  (1, 1, 7, 9 , 12, 15, 16, 17, 18, 19, 20, 21, 22, 25, 28, 30, 31, 35),
  (2, 2, 8, 10, 13, 16, 18, 20, 22, 24, 26, 28, 30, 33, 36, 40, 45, 50);

INSERT INTO "MapTableRows" (Id, MapTableId, Row1, Row2, Row3, Row4, Row5, Row6, Row7, Row8, Row9, Row10, Row11, Row12, Row13, Row14, Row15, Row16) VALUES
  (1, 1, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100, 110, 120, 130, 140, 150, 160),
  (2, 2, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100, 120, 140, 160, 180, 200, 220);

-- gas_type 0 is LPG (the code gives it 1.0 bar reducer pressure), 1 CNG (1.8 bar); engine_type 1 is
-- the turbocharged engine (AdaptationViewModel spaces its row headers wider).
INSERT INTO "GasType" (Id, Value, Title, SortId, IsActive) VALUES
  (0, 0, 'LPG', 1, 1), (1, 1, 'CNG', 2, 1);

INSERT INTO "EngineType" (Id, Value, Title, SortId, IsActive) VALUES
  (0, 0, 'Naturally aspirated', 1, 1), (1, 1, 'Turbocharged', 2, 1);

INSERT INTO "ExtraImpulsType" (Id, Value, Title, SortId, IsActive) VALUES
  (1, 0, 'label.setoff', 1, 1), (2, 1, '1', 2, 1), (3, 2, '2', 3, 1), (4, 3, '3', 4, 1);

INSERT INTO "ExtraInfluenceType" (Id, Value, Title, SortId, IsActive) VALUES
  (1, 0, 'label.setoff', 1, 1), (2, 10, '10 %', 2, 1), (3, 20, '20 %', 3, 1), (4, 30, '30 %', 4, 1);

INSERT INTO "InjectionTypes" (Id, Value, Title, SortId, IsActive, IsExpert, IsVisible) VALUES
  (1, 0, 'label.sequential', 1, 1, 0, 1), (2, 1, 'label.fullgroup', 2, 1, 0, 1);

INSERT INTO "ConditionDelayTime" (Id, Value, Title, SortId, IsActive) VALUES
  (1, 0, 'label.setoff', 1, 1), (2, 5, '5 s', 2, 1), (3, 10, '10 s', 3, 1), (4, 20, '20 s', 4, 1), (5, 30, '30 s', 5, 1);

INSERT INTO "DelayTimesAfterReductor" (Id, Value, Title, SortId, IsActive) VALUES
  (1, 0, 'label.setoff', 1, 1), (2, 1, '1 s', 2, 1), (3, 2, '2 s', 3, 1), (4, 3, '3 s', 4, 1), (5, 5, '5 s', 5, 1);

INSERT INTO "FuelOverlapCounter" (Id, Value, Title, SortId, IsActive) VALUES
  (1, 0, 'label.setoff', 1, 1), (2, 1, '1', 2, 1), (3, 2, '2', 3, 1), (4, 3, '3', 4, 1), (5, 4, '4', 5, 1);

-- Levels in mV, falling from HH to LL (SensorsViewModelValidator). The steps decide by the title:
-- "reserve" lets the levels and the reverse/low-ohm bits be edited, "software" reads the tank
-- times (ReportPageModel takes Id 5 for it). Sensor_param 1: not low-ohm, not reverse.
INSERT INTO "GasLevelSensorType" (Id, ValueHH, ValueHM, ValueMM, ValueML, ValueLL, Sensor_param, Title, SortId, IsActive) VALUES
  (0, 2900, 2400, 1900, 1400, 900, 1, 'Resistive sensor', 1, 1),
  (1, 2900, 2400, 1900, 1400, 900, 1, 'Reserve sensor', 2, 1),
  (5, 2900, 2400, 1900, 1400, 900, 1, 'Software sensor', 3, 1);

-- signal_wire 1 is the one the automatic sensitivity search is offered for.
INSERT INTO "SignalWireType" (Id, Value, Title, SortId, IsActive) VALUES
  (0, 0, 'label.signalwire0', 1, 1), (1, 1, 'label.signalwire1', 2, 1);

INSERT INTO "RpmDivisorType" (Id, Value, Title, SortId, IsActive) VALUES
  (0, 0, '1', 1, 1), (1, 1, '2', 2, 1), (2, 2, '3', 3, 1), (3, 3, '4', 4, 1);

INSERT INTO "MapType" (Id, Value, Title, SortId, IsActive) VALUES
  (0, 0, 'Built-in', 1, 1), (1, 1, 'External', 2, 1);

-- 0.1 .. 2.0 for every unit, 2.5 and 3.0 from function version 5.
INSERT INTO "RpmSensitivityTable" (Id, Value, OldByte, NewByte, FwVersion, IsActive)
WITH RECURSIVE step(n) AS (SELECT 1 UNION ALL SELECT n + 1 FROM step WHERE n < 20)
SELECT n, n / 10.0, n, 1, NULL, 1 FROM step;
INSERT INTO "RpmSensitivityTable" (Id, Value, OldByte, NewByte, FwVersion, IsActive) VALUES
  (21, 2.5, 25, 1, 5, 1), (22, 3.0, 30, 1, 5, 1);

-- 0xF7 FreezeFrame: the live values kept when an error was raised, read with payload [error code]
-- by 006 DiagnosticErrorStepViewModel (EcuControlService.GetFrameParameters); a 2-byte reply means
-- no frame. EcuResponse.GetValue reads 0xF7 unsigned except the 2-byte values at 0x0B, 0x0D and
-- 0x0F: the two temperatures and the voltage correction (0x18). Keys and scaling as the live rows.
INSERT INTO "EcuParameter" (Id, Command, "Index", Size, "Key", Value, Divider, Minimum, Maximum, Warning, IsExpertMode, Parentid, Payload, "Group", Title, Type, Icon, StringFormat, Tooltip, FVersion) VALUES
  (1319, 0xF7, 0 , 1, 'error_code', 0, 0   , 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.code'    , 0, NULL, 'N0', NULL, 0),
  (1320, 0xF7, 1 , 2, 'rpm'       , 0, 0   , 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.rpm'     , 0, NULL, 'N0', NULL, 0),
  (1321, 0xF7, 3 , 2, 'presscol'  , 0, 1000, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.presscol', 0, NULL, 'N2', NULL, 0),
  (1322, 0xF7, 5 , 2, 'pressvap'  , 0, 1000, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.pressvap', 0, NULL, 'N2', NULL, 0),
  (1323, 0xF7, 7 , 2, 'volt'      , 0, 100 , 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.volt'    , 0, NULL, 'N2', NULL, 0),
  (1324, 0xF7, 9 , 2, 'lambda'    , 0, 1000, 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.lambda'  , 0, NULL, 'N2', NULL, 0),
  (1325, 0xF7, 11, 2, 'tempgas'   , 0, 0   , 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.tempgas' , 0, NULL, 'N0', NULL, 0),
  (1326, 0xF7, 13, 2, 'tempvap'   , 0, 0   , 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.tempvap' , 0, NULL, 'N0', NULL, 0),
  (1327, 0xF7, 15, 2, 'voltage'   , 0, 10  , 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.voltage' , 0, NULL, 'N1', NULL, 0),
  (1328, 0xF7, 17, 2, 'gas1'      , 0, 100 , 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.gas1'    , 0, NULL, 'N2', NULL, 0),
  (1329, 0xF7, 19, 2, 'fuel1'     , 0, 100 , 0, 0, 0, 0, NULL, NULL, 'title.diagnosticerrorstep', 'title.fuel1'   , 0, NULL, 'N2', NULL, 0);

-- ---------------------------------------------------------------------------------------------
-- Calibration half of the installation wizard: the line, the collected points, the
-- idle start result, the adaptation headers' defaults and the auto calibration's methods and texts.
-- ---------------------------------------------------------------------------------------------

-- 0x0C MapCurve: the correction line of 006 LineCalibrationViewModel, ten points, each X (petrol
-- time, ms) then Y (gas time, ms; the multiplier is Y / X), 2 bytes, Divider 100. The first point
-- sits at X 0, the last at the X range (10..25, LineControlViewModel); Y rises (absolute mode) and
-- is at least 0.4. Default: gas time = petrol time.
INSERT INTO "EcuParameter" (Id, Command, "Index", Size, "Key", Value, Divider, Minimum, Maximum, Warning, IsExpertMode, Parentid, Payload, "Group", Title, Type, Icon, StringFormat, Tooltip, FVersion) VALUES
  (1330, 0x0C, 0 , 2, 'curve_x1' , 0   , 100, 0, 0, 0, 0, NULL, NULL, 'title.calibrationstrategy', 'title.curve_x1' , 0, NULL, 'N2', NULL, 0),
  (1331, 0x0C, 2 , 2, 'curve_y1' , 40  , 100, 0, 0, 0, 0, NULL, NULL, 'title.calibrationstrategy', 'title.curve_y1' , 0, NULL, 'N2', NULL, 0),
  (1332, 0x0C, 4 , 2, 'curve_x2' , 200 , 100, 0, 0, 0, 0, NULL, NULL, 'title.calibrationstrategy', 'title.curve_x2' , 0, NULL, 'N2', NULL, 0),
  (1333, 0x0C, 6 , 2, 'curve_y2' , 200 , 100, 0, 0, 0, 0, NULL, NULL, 'title.calibrationstrategy', 'title.curve_y2' , 0, NULL, 'N2', NULL, 0),
  (1334, 0x0C, 8 , 2, 'curve_x3' , 400 , 100, 0, 0, 0, 0, NULL, NULL, 'title.calibrationstrategy', 'title.curve_x3' , 0, NULL, 'N2', NULL, 0),
  (1335, 0x0C, 10, 2, 'curve_y3' , 400 , 100, 0, 0, 0, 0, NULL, NULL, 'title.calibrationstrategy', 'title.curve_y3' , 0, NULL, 'N2', NULL, 0),
  (1336, 0x0C, 12, 2, 'curve_x4' , 600 , 100, 0, 0, 0, 0, NULL, NULL, 'title.calibrationstrategy', 'title.curve_x4' , 0, NULL, 'N2', NULL, 0),
  (1337, 0x0C, 14, 2, 'curve_y4' , 600 , 100, 0, 0, 0, 0, NULL, NULL, 'title.calibrationstrategy', 'title.curve_y4' , 0, NULL, 'N2', NULL, 0),
  (1338, 0x0C, 16, 2, 'curve_x5' , 800 , 100, 0, 0, 0, 0, NULL, NULL, 'title.calibrationstrategy', 'title.curve_x5' , 0, NULL, 'N2', NULL, 0),
  (1339, 0x0C, 18, 2, 'curve_y5' , 800 , 100, 0, 0, 0, 0, NULL, NULL, 'title.calibrationstrategy', 'title.curve_y5' , 0, NULL, 'N2', NULL, 0),
  (1340, 0x0C, 20, 2, 'curve_x6' , 1000, 100, 0, 0, 0, 0, NULL, NULL, 'title.calibrationstrategy', 'title.curve_x6' , 0, NULL, 'N2', NULL, 0),
  (1341, 0x0C, 22, 2, 'curve_y6' , 1000, 100, 0, 0, 0, 0, NULL, NULL, 'title.calibrationstrategy', 'title.curve_y6' , 0, NULL, 'N2', NULL, 0),
  (1342, 0x0C, 24, 2, 'curve_x7' , 1200, 100, 0, 0, 0, 0, NULL, NULL, 'title.calibrationstrategy', 'title.curve_x7' , 0, NULL, 'N2', NULL, 0),
  (1343, 0x0C, 26, 2, 'curve_y7' , 1200, 100, 0, 0, 0, 0, NULL, NULL, 'title.calibrationstrategy', 'title.curve_y7' , 0, NULL, 'N2', NULL, 0),
  (1344, 0x0C, 28, 2, 'curve_x8' , 1400, 100, 0, 0, 0, 0, NULL, NULL, 'title.calibrationstrategy', 'title.curve_x8' , 0, NULL, 'N2', NULL, 0),
  (1345, 0x0C, 30, 2, 'curve_y8' , 1400, 100, 0, 0, 0, 0, NULL, NULL, 'title.calibrationstrategy', 'title.curve_y8' , 0, NULL, 'N2', NULL, 0),
  (1346, 0x0C, 32, 2, 'curve_x9' , 1600, 100, 0, 0, 0, 0, NULL, NULL, 'title.calibrationstrategy', 'title.curve_x9' , 0, NULL, 'N2', NULL, 0),
  (1347, 0x0C, 34, 2, 'curve_y9' , 1600, 100, 0, 0, 0, 0, NULL, NULL, 'title.calibrationstrategy', 'title.curve_y9' , 0, NULL, 'N2', NULL, 0),
  (1348, 0x0C, 36, 2, 'curve_x10', 2000, 100, 0, 0, 0, 0, NULL, NULL, 'title.calibrationstrategy', 'title.curve_x10', 0, NULL, 'N2', NULL, 0),
  (1349, 0x0C, 38, 2, 'curve_y10', 2000, 100, 0, 0, 0, 0, NULL, NULL, 'title.calibrationstrategy', 'title.curve_y10', 0, NULL, 'N2', NULL, 0);

-- 0x0D PetrolPoints / 0x0E PetrolPointsGas: the points the unit collected on petrol and on gas,
-- sixteen each: the injection time (ms, Divider 100) and the manifold pressure it was taken at (BAR,
-- Divider 1000), 2 bytes. EcuResponse reads 0xFFFF (a cleared slot, [01] clears) as 0. The n-th
-- petrol and n-th gas point are a pair (LineCalibrationViewModel.PairsToPaint); the line view
-- removes pair lines by "point" in their key.
INSERT INTO "EcuParameter" (Id, Command, "Index", Size, "Key", Value, Divider, Minimum, Maximum, Warning, IsExpertMode, Parentid, Payload, "Group", Title, Type, Icon, StringFormat, Tooltip, FVersion)
WITH RECURSIVE point(n) AS (SELECT 0 UNION ALL SELECT n + 1 FROM point WHERE n < 31)
SELECT 1350 + n, 0x0D, n * 2, 2, CASE n % 2 WHEN 0 THEN 'petrolpoint_time' ELSE 'petrolpoint_press' END || (n / 2 + 1), 0,
       CASE n % 2 WHEN 0 THEN 100 ELSE 1000 END, 0, 0, 0, 0, NULL, NULL, 'title.calibrationstrategy',
       CASE n % 2 WHEN 0 THEN 'title.petrolpoint_time' ELSE 'title.petrolpoint_press' END || (n / 2 + 1), 0, NULL, 'N2', NULL, 0
FROM point;
INSERT INTO "EcuParameter" (Id, Command, "Index", Size, "Key", Value, Divider, Minimum, Maximum, Warning, IsExpertMode, Parentid, Payload, "Group", Title, Type, Icon, StringFormat, Tooltip, FVersion)
WITH RECURSIVE point(n) AS (SELECT 0 UNION ALL SELECT n + 1 FROM point WHERE n < 31)
SELECT 1382 + n, 0x0E, n * 2, 2, CASE n % 2 WHEN 0 THEN 'gaspoint_time' ELSE 'gaspoint_press' END || (n / 2 + 1), 0,
       CASE n % 2 WHEN 0 THEN 100 ELSE 1000 END, 0, 0, 0, 0, NULL, NULL, 'title.calibrationstrategy',
       CASE n % 2 WHEN 0 THEN 'title.gaspoint_time' ELSE 'title.gaspoint_press' END || (n / 2 + 1), 0, NULL, 'N2', NULL, 0
FROM point;

-- 0xC4 Idlestart: the idle the unit measured at the end of an auto calibration, copied to the
-- profile with the 0xC3 result (AutoCalibrationStepViewModel). Same keys and scaling as the live
-- rows of 0x03.
INSERT INTO "EcuParameter" (Id, Command, "Index", Size, "Key", Value, Divider, Minimum, Maximum, Warning, IsExpertMode, Parentid, Payload, "Group", Title, Type, Icon, StringFormat, Tooltip, FVersion) VALUES
  (1414, 0xC4, 0, 2, 'rpm'     , 0, 0   , 0, 0, 0, 0, NULL, NULL, 'title.autocalibrationstep', 'title.rpm'     , 0, NULL, 'N0', NULL, 0),
  (1415, 0xC4, 2, 2, 'presscol', 0, 1000, 0, 0, 0, 0, NULL, NULL, 'title.autocalibrationstep', 'title.presscol', 0, NULL, 'N2', NULL, 0),
  (1416, 0xC4, 4, 2, 'pressvap', 0, 1000, 0, 0, 0, 0, NULL, NULL, 'title.autocalibrationstep', 'title.pressvap', 0, NULL, 'N2', NULL, 0),
  (1417, 0xC4, 6, 2, 'tempgas' , 0, 0   , 0, 0, 0, 0, NULL, NULL, 'title.autocalibrationstep', 'title.tempgas' , 0, NULL, 'N0', NULL, 0);


-- Auto calibration (002 CalibrationTypesService): the methods offered (id = the method byte of
-- 0xC0), their steps (id = the process id of a 0xC2 status), the temporary texts (id = the text id
-- of a 0xC2 status: the stand-in sends a step's text under the step's id) and the stop reasons
-- (id = the reason byte of 0xC1; 0xFE is a finished run; parameterkey marks the gauges).
CREATE TABLE "CalibrationMethod" (
"id" integer primary key autoincrement not null ,
"title" varchar ,
"SortId" integer ,
"IsActive" integer );

CREATE TABLE "CalibrationStep" (
"id" integer primary key autoincrement not null ,
"title" varchar ,
"calibrationmethodid" integer );
CREATE INDEX "CalibrationStep_calibrationmethodid" on "CalibrationStep"("calibrationmethodid");

CREATE TABLE "CalibrationTempText" (
"id" integer primary key autoincrement not null ,
"title" varchar ,
"timing" integer );

CREATE TABLE "CalibrationStopReason" (
"id" integer primary key autoincrement not null ,
"title" varchar ,
"parameterkey" varchar );

INSERT INTO "CalibrationMethod" (id, title, SortId, IsActive) VALUES
  (1, 'Idle', 1, 1),
  (2, 'Idle and load', 2, 1);

INSERT INTO "CalibrationStep" (id, title, calibrationmethodid) VALUES
  (1, 'Checking the sensors', 1), (2, 'Measuring on petrol', 1), (3, 'Switching to gas', 1),
  (4, 'Measuring on gas', 1), (5, 'Setting the line', 1), (6, 'Back to petrol', 1),
  (11, 'Checking the sensors', 2), (12, 'Measuring on petrol at idle', 2), (13, 'Measuring on petrol under load', 2),
  (14, 'Switching to gas', 2), (15, 'Measuring on gas at idle', 2), (16, 'Measuring on gas under load', 2),
  (17, 'Setting the line', 2), (18, 'Back to petrol', 2);

INSERT INTO "CalibrationTempText" (id, title, timing) VALUES
  (2, 'Keep the engine at idle', 3000), (4, 'Keep the engine at idle', 3000),
  (12, 'Keep the engine at idle', 3000), (13, 'Raise the engine speed', 3000),
  (15, 'Keep the engine at idle', 3000), (16, 'Raise the engine speed', 3000);

INSERT INTO "CalibrationStopReason" (id, title, parameterkey) VALUES
  (1, 'Stopped by the user', NULL),
  (2, 'The engine speed is out of range', 'rpm'),
  (3, 'The gas temperature is too low', 'tempgas;tempvap'),
  (4, 'The reducer pressure is too low', 'pressvap;presscol;diffpress'),
  (5, 'The battery voltage is too low', 'volt'),
  (254, 'Calibration finished', NULL);

COMMIT;
