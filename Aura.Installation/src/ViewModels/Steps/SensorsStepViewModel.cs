using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using Aura.Comm.Models.ECU;
using Aura.Comm.ViewModels;
using Aura.Core;
using Aura.Core.Common;
using Aura.Core.Common.Interfaces;
using Aura.Core.MVVM;
using Aura.Core.Models;
using Aura.Installation.Models;
using Aura.Installation.Resources;
using MahApps.Metro.Controls.Dialogs;

namespace Aura.Installation.ViewModels.Steps
{
	public class SensorsStepViewModel : StepViewModel
	{
		public IList<IEcuParameter> WorkingTimes { get; }

		/// <summary>
		/// Reads the tooltip text through a delegate, so each read reflects the current EtalonTime.
		/// It stays null until UpdateTooltip has run with a known injector model.
		/// </summary>
		public string EtalonTimeTooltip => _etalonTimeTooltip?.Invoke();

		/// <summary>
		/// Reference tank time, kept in seconds in the GasTankEtalonTime parameter of WorkingTimes.
		/// </summary>
		public TimeSpan EtalonTime
		{
			get
			{
				return TimeSpan.FromSeconds(WorkingTimes.Parameter("GasTankEtalonTime").Value);
			}
			set
			{
				// Values under one minute are raised to 60 s, so a value of 0 can never be written
				// through this setter.
				if (value.TotalSeconds < 60)
				{
					value = TimeSpan.FromSeconds(60);
				}

				// Runs only on a real change. The new value is sent to the ECU through the
				// command, which first asks the user to confirm.
				if (WorkingTimes.Parameter("GasTankEtalonTime").Value != (int)value.TotalSeconds)
				{
					WorkingTimes.Parameter("GasTankEtalonTime").Value
						= (int)value.TotalSeconds;
					
					OnPropertyChanged(() => EtalonTime);

					if (this.ResetEtalonTimeCommand.CanExecute((int)value.TotalSeconds))
					{
						this.ResetEtalonTimeCommand.Execute((int)value.TotalSeconds);
					}
				}
			}
		}

		/// <summary>
		/// Time counted so far for the current tank, in seconds, read from WorkingTimes.
		/// </summary>
		public TimeSpan CurrentTime => TimeSpan.FromSeconds(WorkingTimes.Parameter("GasTankCurrentTime").Value);

		private bool ResetCurrentTimeCommandCanExecute(object arg)
		{
			return !IsBusy && EcuControlService.CanQuery;
		}

		/// <summary>
		/// Asks for confirmation, resets the counter on the ECU, then clears the local copy. The
		/// local copy is cleared only when the ECU call did not throw.
		/// </summary>
		private async void ResetCurrentTimeCommandExecute(object obj)
		{
			if (await NotificationService.ShowAskMessage(Strings.ResetCurrentTimeQuestion,
				Strings.CurrentTime) == MessageDialogResult.Negative)
			{
				return;
			}

			try
			{
				IsBusy = true;
				EcuControlService.ResetCurrentTime();
				WorkingTimes.Parameter("GasTankCurrentTime").Value = 0;
				OnPropertyChanged(() => CurrentTime);
			}
			catch (Exception exception)
			{
				LogService.WriteErrorLog(exception);
				NotificationService.ShowMessage(Strings.UnableToResetCurrentTime, null);
			}
			finally
			{
				IsBusy = false;
			}
		}

		#region ResetEtalonTimeCommand
		private bool ResetEtalonTimeCommandCanExecute(object arg)
		{
			return !IsBusy && EcuControlService.CanQuery;
		}

		private async void ResetEtalonTimeCommandExecute(object obj)
		{
			// A null or non-int argument becomes 0. A value of 0 selects the "reset" question
			// instead of the "set" question.
			int value = (obj as int?) ?? 0;

			try
			{
				// A refusal also ends in the read-back below, so a value the user did not
				// confirm does not stay on screen.
				if (await NotificationService.ShowAskMessage(value > 0 ? Strings.SetEtalonTimeQuastion : Strings.ResetEtalonTimeQuastion,
					Strings.EtalonTime) == MessageDialogResult.Negative)
				{
					return;
				}

				IsBusy = true;
				EcuControlService.ResetEtalonTime(value);
			}
			catch (Exception exception)
			{
				LogService.WriteErrorLog(exception);
				NotificationService.ShowMessage(Strings.UnableToSetEtalonTime, null);
			}
			finally
			{
				try
				{
					// Clears the local value and then reads it back from the ECU, whether the
					// write succeeded or failed. The screen then shows what the ECU actually
					// holds. Errors from the read-back are swallowed so IsBusy is always cleared.
					WorkingTimes.Parameter("GasTankEtalonTime").Value = 0;
					GetParameters((byte)EcuCommand.EepromTimeSettings, WorkingTimes, (byte)EcuTableId.Etalons);
					// An empty property name refreshes every binding. EtalonTime is also raised on
					// its own.
					OnPropertyChanged(String.Empty);
					OnPropertyChanged(() => EtalonTime);
				}
				catch (Exception) { }
				IsBusy = false;
			}
		}
		#endregion

		public bool CanEditLevel
		{
			get { return _canEditLevel; }
			private set
			{
				_canEditLevel = value;
				OnPropertyChanged( () => CanEditLevel );
			}
		}

		public bool CanEditSensorParameter
		{
			get { return _canEditSensorParameter; }
			private set
			{
				_canEditSensorParameter = value;
				OnPropertyChanged( () => CanEditSensorParameter );
			}
		}

		public decimal GasTankLevel { get { return _gasTankLevelParameter.Value; } }

		public bool IsLevelGaugeChanging { get; private set; }
		public List<MapType> MapTypes { get; set; }
		public List<RpmDivisorType> RpmDivisors { get; set; }
		public IEnumerable<LambdaType> LambdaTypes { get; }
		public List<GasLevelSensorType> LevelGaugeTypes { get; set; }
		public List<SignalWireType> SignalWireTypes { get; set; }

		public List<RpmSensitivityTable> RpmSensitivityTable { get; private set; }

		#region Command Collection

		public ICommand ResetCurrentTimeCommand { get; private set; }

		public ICommand ResetEtalonTimeCommand { get; }

		public ICommand SetAutoSensitivityCommand { get; private set; }

		#endregion
		private RpmSensitivityTable _rpmSensitivity;
		/// <summary>
		/// Maps the raw RPM_Sensitivity bytes to a table row. ECUs with function version below 5
		/// use only OldByte. Newer ones, or a disconnected state, also match NewByte against
		/// RPM_Sensitivity2.
		/// </summary>
		public RpmSensitivityTable RpmSensitivity
		{
			get
			{
				if (EcuControlService.CanQuery && EcuControlService.Connection.FunctionVersion < 5)
				{
					// When no row matches, the row with OldByte 0x07 is used as the default.
					_rpmSensitivity = RpmSensitivityTable.FirstOrDefault(x => x.OldByte == this["RPM_Sensitivity"].Value)
					                  ?? RpmSensitivityTable.FirstOrDefault(x => x.OldByte == 0x07);
				}
				else
				{
					_rpmSensitivity = RpmSensitivityTable.FirstOrDefault(x => x.OldByte == this["RPM_Sensitivity"].Value && x.NewByte == this["RPM_Sensitivity2"].Value);
					// When no row matches both bytes, the code first tries OldByte alone. It then
					// falls back to the row with OldByte 0x07 and NewByte 0x01.
					if (_rpmSensitivity == null) {
						_rpmSensitivity = RpmSensitivityTable.FirstOrDefault(x => x.OldByte == this["RPM_Sensitivity"].Value)
						                  ?? RpmSensitivityTable.FirstOrDefault(x => x.OldByte == 0x07 && x.NewByte == 0x01);
					}
				}

				return _rpmSensitivity;
			}

			set
			{
				// Null is ignored, but RpmSensitivity is still raised so the view can re-read the
				// getter.
				if (_rpmSensitivity != value && value != null)
				{
					var prevSensitivity = _rpmSensitivity;
					_rpmSensitivity = value;
					// The auto-calibration steps through many rows. Those steps are kept out of
					// the change log, so only user choices are recorded.
					if (!_isAutoSensitivity)
					{
						OnParameterChanged(this["RPM_Sensitivity"].Title,
							_rpmSensitivity.Value.ToString("N1"),
							prevSensitivity.Value.ToString("N1"),
							this["RPM_Sensitivity"].Group);
					}
					// Older firmware has no second byte, so only OldByte is written there.
					if (EcuControlService.CanQuery && EcuControlService.Connection.FunctionVersion < 5)
					{
						this["RPM_Sensitivity"].Value = _rpmSensitivity.OldByte;
					}
					else
					{
						this["RPM_Sensitivity"].Value = _rpmSensitivity.OldByte;
						this["RPM_Sensitivity2"].Value = _rpmSensitivity.NewByte;
					}

					SetProfileParameter(this["RPM_Sensitivity"]);
					SetProfileParameter(this["RPM_Sensitivity2"]);
					OnPropertyChanged(()=>Sensitivity);
				}

				OnPropertyChanged(() => RpmSensitivity);
			}
		}

		public long MapId
		{
			get
			{
				// A value missing from MapTypes is added as an "Other" entry, so the selector can
				// still show it. The same pattern is used in LevelGaugeId, RpmDivisorId and
				// SignalWireId.
				var currentMapType = MapTypes.FirstOrDefault(x => x.Value == this["map_type"].Value);
				if (currentMapType == null)
				{
					currentMapType = new MapType { Title = Strings.Other, Id = this["map_type"].Value, Value = Convert.ToByte(this["map_type"].Value) };
					MapTypes.Add(currentMapType);
				}

				return this["map_type"].Value;
			}
			set
			{
				if (this["map_type"].Value != value)
				{
					// The previous title is looked up before the parameter is overwritten, so the
					// log gets both the old and the new name.
					var previousMapType = MapTypes.FirstOrDefault(x => x.Id == MapId);
					var currentMapType = MapTypes.FirstOrDefault(x => x.Id == value);
					this["map_type"].Value = value;
					
					OnParameterChanged(
						this["map_type"].Title, 
						currentMapType?.Title, 
						previousMapType?.Title, 
						this["map_type"].Group);
					
					SetProfileParameter(this["map_type"]);
					OnPropertyChanged(() => MapId);
				}
			}
		}

		public long LambdaId {
			get { return this["Lambda_Type"].Value; }
			set {
				if(this["Lambda_Type"].Value != value){
					LambdaType previousType = LambdaTypes.FirstOrDefault( x => x.Id == LambdaId );
					LambdaType currentType = LambdaTypes.FirstOrDefault( x => x.Id == value );
					this["Lambda_Type"].Value = value;

					OnParameterChanged(
						this["Lambda_Type"].Title,
						currentType?.Title,
						previousType?.Title,
						this["Lambda_Type"].Group);

					SetProfileParameter(this["Lambda_Type"]);
					OnPropertyChanged(() => LambdaId);
				}
			}
		}

		public bool IsEnabledGasTankButton
		{
			get
			{
				return EcuControlService.CanQuery &&
					EcuControlService.GetFunctionVersion() >= 4;
			}
		}

		public bool IsCheckedGasTankButton
		{
			get { return _isCheckedGasTankButton; }
			set
			{
				_isCheckedGasTankButton = value;
				OnPropertyChanged(() => IsCheckedGasTankButton);
			}
		}

		private GasLevelSensorType _levelGaugeType;
		public GasLevelSensorType LevelGaugeType
		{
			get { return _levelGaugeType; }
			set
			{
				_levelGaugeType = value;
				OnPropertyChanged( () => LevelGaugeType );
				OnLevelGaugeChanged();
			}
		}

		/// <summary>
		/// The getter also refreshes _levelGaugeType from the stored id, adding an "Other" entry
		/// when the id is unknown.
		/// </summary>
		public long LevelGaugeId {
			get {
				_levelGaugeType = LevelGaugeTypes.FirstOrDefault( x => x.Id == this["Level_Sensor_Type"].Value );
				if (_levelGaugeType == null) {
					_levelGaugeType = new GasLevelSensorType { Title = Strings.Other, Id = this["Level_Sensor_Type"].Value };
					LevelGaugeTypes.Add( _levelGaugeType );
				}

				return this["Level_Sensor_Type"].Value;
			}
			set {
				if (this["Level_Sensor_Type"].Value != value) {
					GasLevelSensorType previousType = LevelGaugeTypes.FirstOrDefault( x => x.Id == LevelGaugeId );
					GasLevelSensorType currentType = LevelGaugeTypes.FirstOrDefault( x => x.Id == value );
					this["Level_Sensor_Type"].Value = value;

					OnParameterChanged(
						this["Level_Sensor_Type"].Title, 
						currentType?.Title,
						previousType?.Title, 
						this["Level_Sensor_Type"].Group);

					SetProfileParameter(this["Level_Sensor_Type"]);
					OnPropertyChanged(() => LevelGaugeId);
					// Setting the type applies its preset levels and edit rights through
					// OnLevelGaugeChanged.
					LevelGaugeType = currentType;
				}
			}
		}

		/// <summary>
		/// The five thresholds must stay strictly ordered. In normal mode they run downward, Level1
		/// &gt; Level2 &gt; ... &gt; Level5. In reverse mode they run upward. A value that breaks
		/// the order is dropped silently. Checks are skipped while a gauge preset is applied or
		/// levels are mirrored.
		/// </summary>
		public decimal Level1 {
			get { return this["Gas_Level_HH"].ValueDivided; }
			set {
				if (!IsLevelGaugeChanging) {
					if (IsReverse) {
						if (value >= Level2 && !_ignoreValidation)
							return;
					} else {
						if (value <= Level2 && !_ignoreValidation)
							return;
					}
				}

				// The log call reads Level1 before the write, so it records the old value.
				if (this["Gas_Level_HH"].ValueDivided != value) {
					OnParameterChanged(
						this["Gas_Level_HH"].Title,
						value.ToString("N2"),
						Level1.ToString("N2"),
						this["Gas_Level_HH"].Group);

					this["Gas_Level_HH"].ValueDivided = value;
					SetProfileParameter(this["Gas_Level_HH"]);
					OnPropertyChanged( () => Level1 );
				}
			}
		}

		public decimal Level2 {
			get { return this["Gas_Level_HM"].ValueDivided; }
			set {
				if (!IsLevelGaugeChanging) {
					if (IsReverse) {
						if (value <= Level1 && !_ignoreValidation)
							return;
						if (value >= Level3 && !_ignoreValidation)
							return;
					} else {
						if (value >= Level1 && !_ignoreValidation)
							return;
						if (value <= Level3 && !_ignoreValidation)
							return;
					}
				}

				if (this["Gas_Level_HM"].ValueDivided != value) {
					OnParameterChanged(
						this["Gas_Level_HM"].Title,
						value.ToString("N2"),
						Level2.ToString("N2"),
						this["Gas_Level_HM"].Group);

					this["Gas_Level_HM"].ValueDivided = value;
					SetProfileParameter(this["Gas_Level_HM"]);
					OnPropertyChanged( () => Level2 );
				}
			}
		}

		public decimal Level3 {
			get { return this["Gas_Level_MM"].ValueDivided; }
			set {
				if (!IsLevelGaugeChanging) {
					if (IsReverse) {
						if (value <= Level2 && !_ignoreValidation)
							return;
						if (value >= Level4 && !_ignoreValidation)
							return;
					} else {
						if (value >= Level2 && !_ignoreValidation)
							return;
						if (value <= Level4 && !_ignoreValidation)
							return;
					}
				}

				if (this["Gas_Level_MM"].ValueDivided != value) {
					OnParameterChanged(
						this["Gas_Level_MM"].Title,
						value.ToString("N2"),
						Level3.ToString("N2"),
						this["Gas_Level_MM"].Group);

					this["Gas_Level_MM"].ValueDivided = value;
					SetProfileParameter(this["Gas_Level_MM"]);
					OnPropertyChanged( () => Level3 );
				}
			}
		}

		public decimal Level4 {
			get { return this["Gas_Level_ML"].ValueDivided; }
			set {
				if (!IsLevelGaugeChanging) {
					if (IsReverse) {
						if (value <= Level3 && !_ignoreValidation)
							return;
						if (value >= Level5 && !_ignoreValidation)
							return;
					} else {
						if (value >= Level3 && !_ignoreValidation)
							return;
						if (value <= Level5 && !_ignoreValidation)
							return;
					}
				}

				if (this["Gas_Level_ML"].ValueDivided != value) {
					OnParameterChanged(
						this["Gas_Level_ML"].Title,
						value.ToString("N2"),
						Level4.ToString("N2"),
						this["Gas_Level_ML"].Group);

					this["Gas_Level_ML"].ValueDivided = value;
					SetProfileParameter(this["Gas_Level_ML"]);
					OnPropertyChanged( () => Level4 );
				}
			}
		}

		public decimal Level5 {
			get { return this["Gas_Level_LL"].ValueDivided; }
			set {
				if (!IsLevelGaugeChanging) {
					if (IsReverse) {
						if (value <= Level4 && !_ignoreValidation)
							return;
					} else {
						if (value >= Level4 && !_ignoreValidation)
							return;
					}
				}

				if (this["Gas_Level_LL"].ValueDivided != value) {
					OnParameterChanged(
						this["Gas_Level_LL"].Title,
						value.ToString("N2"),
						Level5.ToString("N2"),
						this["Gas_Level_LL"].Group);

					this["Gas_Level_LL"].ValueDivided = value;
					SetProfileParameter(this["Gas_Level_LL"]);
					OnPropertyChanged( () => Level5 );
				}
			}
		}

		/// <summary>
		/// Bit 0 of the sensor parameter cleared means low-ohm, and set means not low-ohm.
		/// </summary>
		public bool IsLowohm {
			get {
				return !((byte)SensorParam).IsBitSet(0);
			}
			set {
				var intValue = (int)SensorParam;
				SensorParam = value ? intValue.UnsetBit(0) : intValue.SetBit(0);
				OnPropertyChanged( () => IsLowohm );
			}
		}

		/// <summary>
		/// Bit 1 of the sensor parameter set means reverse. Changing it mirrors the levels through
		/// ValidateReverseTypeLevels.
		/// </summary>
		public bool IsReverse {
			get {
				return ((byte)SensorParam).IsBitSet(1);
			}
			set {
				var intValue = (int)SensorParam;
				var updatedValue = value ? intValue.SetBit( 1 ) : intValue.UnsetBit( 1 );
				SensorParam = updatedValue;
				OnPropertyChanged( () => IsReverse );

				ValidateReverseTypeLevels();
			}
		}

		/// <summary>
		/// Both derived flags are logged before and after the write, so the log shows the reverse
		/// and low-ohm state on each side of the change.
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
					OnPropertyChanged( () => SensorParam );
				}
			}
		}

		public decimal Sensitivity {
			get { return this["RPM_Sensitivity"].ValueDivided; }
			set {
				if (this["RPM_Sensitivity"].ValueDivided != value) {
					if (!_isAutoSensitivity)
					{
						OnParameterChanged(
						this["RPM_Sensitivity"].Title,
						value.ToString("N1"),
						Sensitivity.ToString("N1"),
						this["RPM_Sensitivity"].Group);
					}

					this["RPM_Sensitivity"].ValueDivided = value;
					SetProfileParameter(this["RPM_Sensitivity"]);
					OnPropertyChanged( () => Sensitivity );
				}
			}
		}

		public long RpmDivisorId
		{
			get
			{
				var currentDivisorType = RpmDivisors.FirstOrDefault(x => x.Value == this["RPM_Divisor"].Value);
				if (currentDivisorType == null)
				{
					currentDivisorType = new RpmDivisorType{ Title = Strings.Other, Id = this["RPM_Divisor"].Value, Value = Convert.ToByte(this["RPM_Divisor"].Value) };
					RpmDivisors.Add(currentDivisorType);
				}

				return this["RPM_Divisor"].Value;
			}
			set
			{
				if (this["RPM_Divisor"].Value != value) {
					var previousDivisorType = RpmDivisors.FirstOrDefault(x => x.Id == RpmDivisorId);
					var currentDivisorType = RpmDivisors.FirstOrDefault(x => x.Id == value);
					this["RPM_Divisor"].Value = value;

					SetProfileParameter(this["RPM_Divisor"]);

					OnParameterChanged(
						this["RPM_Divisor"].Title,
						currentDivisorType?.Title,
						previousDivisorType?.Title,
						this["RPM_Divisor"].Group);

					OnPropertyChanged(() => RpmDivisorId);
				}
			}
		}

		private int _engineRpmValue;
		public int EngineRpm
		{
			get { return _engineRpmValue; }
			set
			{
				_engineRpmValue = value;
				OnPropertyChanged(() => EngineRpm);
			}
		}

		public long SignalWireId
		{
			get
			{
				// While the parameter is disabled, the first list entry is reported. This throws
				// if SignalWireTypes is empty.
				if (!this["signal_wire"].IsEnabled)
				{
					return SignalWireTypes.FirstOrDefault().Value;
				}

				var currentSignalWireType = SignalWireTypes.FirstOrDefault(x => x.Value == this["signal_wire"].Value);
				
				if (currentSignalWireType == null)
				{
					currentSignalWireType = new SignalWireType{ Title = Strings.Other, Id = this["signal_wire"].Value, Value = (int)this["signal_wire"].Value };
					SignalWireTypes.Add(currentSignalWireType);
				}

				return this["signal_wire"].Value;
			}
			set
			{
				if (this["signal_wire"].Value != value)
				{
					var previousSignalWireType = SignalWireTypes.FirstOrDefault(x => x.Id == SignalWireId);
					var currentSignalWireType = SignalWireTypes.FirstOrDefault(x => x.Id == value);
					this["signal_wire"].Value = value;

					SetProfileParameter(this["signal_wire"]);

					OnParameterChanged(
						this["signal_wire"].Title,
						currentSignalWireType?.ToString(),
						previousSignalWireType?.ToString(),
						this["signal_wire"].Group);

					OnPropertyChanged(() => SignalWireId);
				}
			}
		}

		private bool _canEditLevel = true;
		private readonly ParameterViewModel _gasTankLevelParameter;
		private bool _canEditSensorParameter;
		private Func<string> _etalonTimeTooltip;
		private bool _ignoreValidation;
		private bool _isAutoSensitivity;
		private bool _isCheckedGasTankButton;

		public GasInjector InjectorModel;

		/// <summary>
		/// Builds local copies of the type lists, because the getters may append "Other" entries to
		/// them.
		/// </summary>
		public SensorsStepViewModel()
		{
			RpmDivisors = ParameterTypeService.RpmDivisorTypes.ToList();
			LevelGaugeTypes = ParameterTypeService.GasLevelSensorTypes.ToList();
			LambdaTypes = ParameterTypeService.LambdaTypes;
			MapTypes = ParameterTypeService.MapTypes.ToList();
			SignalWireTypes = ParameterTypeService.SignalWireTypes.ToList();
			RpmSensitivityTable = ParameterTypeService.RpmSensitivityTable.ToList();

			// Creates the live gas-level gauge when it is not already among the diagnostics. A
			// Divider of 1000 turns a raw 1650 into 1.65.
			_gasTankLevelParameter = DiagnosticViewModels.Find("gastank_level");
			if (_gasTankLevelParameter == null)
			{
				var parameterHelper = new EcuParameter
				{
					Key = "gastank_level",
					Title = "title.gastanklevel",
					Icon = "appbar_gas_tank",
					Divider = 1000m,
					Index = 1,
					Command = (byte)EcuCommand.LiveData,
					StringFormat = "N2",
					Size = 2,
					Tooltip = "tooltip.gastanklevel"
				};

				_gasTankLevelParameter = new DigitalGaugeViewModel(parameterHelper);
				DiagnosticViewModels.Add(_gasTankLevelParameter);
			}

			SetDiagnosticFilter(new[]
			{
				"injectorcontrol",
				"allparameters",
				"rpm",
				"gasavg",
				"injectortiming",
				"presscol",
				"diffpress",
				"tempgas",
				"tempvap",
				"pressvap",
				"volt",
				"correction",
				"gastank_level",
				"lambda"
			});

			try
			{
				Model = EcuParameterService.GetCommandParameters(EcuCommand.EepromSensorsSettings).ToList();
				WorkingTimes = EcuParameterService.GetCommandParameters(EcuCommand.EepromTimeSettings).ToList();

				GetParameters((byte) EcuCommand.EepromSensorsSettings, Model);

				InjectorModel = EcuControlService.CanQuery 
					? EcuControlService.GetInjectorModel() 
					: DriverProfileService.GetInjectorModel();
			}
			catch (Exception ex)
			{
				// Any load failure is rethrown with context. The step cannot be built without its
				// parameter lists.
				throw new Exception ("Invalid sensors paramaters", ex);
			}

			ResetEtalonTimeCommand = new AsyncCommand(ResetEtalonTimeCommandExecute, ResetEtalonTimeCommandCanExecute);
			ResetCurrentTimeCommand = new AsyncCommand(ResetCurrentTimeCommandExecute, ResetCurrentTimeCommandCanExecute);
			SetAutoSensitivityCommand = new AsyncCommand(SetAutoSensitivityCommandExecute, SetAutoSensitivityCommandCanExecute);
			GasTankClickCommand = new AsyncCommand(GasTankClickCommandCommandExecute, GasTankClickCommandCommandCanExecute);
		}

		protected override FluentValidation.IValidator CreateValidator()
		{
			return SensorsViewModelValidator.Instance;
		}

		/// <summary>
		/// Applies a gauge type. With updateLevels set, its presets are converted from thousandths,
		/// for example 1650 becomes 1.65. Edit rights are then decided from the type title.
		/// </summary>
		private void OnLevelGaugeChanged(bool updateLevels = true)
		{
			if (LevelGaugeType != null)
			{
				if(updateLevels)
				{
					// Presets are written one by one, and intermediate states would break the
					// ordering checks. This flag turns those checks off until all five levels are
					// set.
					IsLevelGaugeChanging = true;
					Level1 = LevelGaugeType.ValueHH.HasValue ? (decimal)LevelGaugeType.ValueHH.Value / 1000 : decimal.Zero;
					Level2 = LevelGaugeType.ValueHM.HasValue ? (decimal)LevelGaugeType.ValueHM.Value / 1000 : decimal.Zero;
					Level3 = LevelGaugeType.ValueMM.HasValue ? (decimal)LevelGaugeType.ValueMM.Value / 1000 : decimal.Zero;
					Level4 = LevelGaugeType.ValueML.HasValue ? (decimal)LevelGaugeType.ValueML.Value / 1000 : decimal.Zero;
					Level5 = LevelGaugeType.ValueLL.HasValue ? (decimal)LevelGaugeType.ValueLL.Value / 1000 : decimal.Zero;
					SensorParam = LevelGaugeType.Sensor_param.HasValue ? (uint) LevelGaugeType.Sensor_param : 0;
					IsLevelGaugeChanging = false;
				}

				// The match is on the lower-cased title text. Renaming a type in the type list
				// changes which branch it takes.
				if(LevelGaugeType.Title.ToLower().Contains("reserve"))
				{
					CanEditLevel = true;
					CanEditSensorParameter = true;
				}
				else if(LevelGaugeType.Title.ToLower().Contains("software"))
				{
					CanEditLevel = false;
					CanEditSensorParameter = false;
					OnSoftwareSensorSelected();
				}
				else
				{
					CanEditLevel = true;
					CanEditSensorParameter = false;
				}

				OnPropertyChanged( () => IsLowohm );
				OnPropertyChanged( () => IsReverse );
			}
		}

		private void OnSoftwareSensorSelected()
		{
			try
			{
				GetParameters(18, WorkingTimes, 1);
				OnPropertyChanged(string.Empty);
			}
			catch (Exception ex)
			{
				LogService.WriteErrorLog(ex);
				NotificationService.ShowMessage(Strings.UnableToGetEtalonTime, null);
			}
		}

		private void ValidateReverseTypeLevels()
		{
			// Mirrors all five levels around 3.3 when reverse is switched on. It also mirrors them
			// when reverse is off but the levels are still ascending. For example, 0.5 becomes
			// 2.8.
			if (LevelGaugeType.Title.ToLower().Contains("reserve"))
			{
				// The current levels are captured first. Each mirrored write must not be checked
				// against neighbours that are already mirrored.
				_ignoreValidation = true;
				var level1 = Level1;
				var level2 = Level2;
				var level3 = Level3;
				var level4 = Level4;
				var level5 = Level5;
				
				if (IsReverse)
				{
					ReversLevels(level1, level2, level3, level4, level5);
				}
				else if (Level1 < Level2)
				{
					ReversLevels(level1, level2, level3, level4, level5);
				}
			}

			_ignoreValidation = false;
		}

		private void ReversLevels(decimal level1, decimal level2, decimal level3, decimal level4, decimal level5)
		{
			Level1 = 3.3m - level1;
			Level2 = 3.3m - level2;
			Level3 = 3.3m - level3;
			Level4 = 3.3m - level4;
			Level5 = 3.3m - level5;
		}

		/// <summary>
		/// Reloads the settings from the ECU and filters the sensitivity table for the firmware.
		/// The edit session starts only after the values are loaded.
		/// </summary>
		protected override void OnInitialize()
		{
			try
			{
				GetParameters((byte)EcuCommand.EepromSensorsSettings, Model);
				FilterSensitivityList();

				IsCheckedGasTankButton = IsEnabledGasTankButton;

				_levelGaugeType = LevelGaugeTypes.FirstOrDefault(x => x.Id == LevelGaugeId);
				BeginEdit ();
				OnPropertyChanged (String.Empty);
			}
			catch (Exception ex) 
			{
				throw new Exception ("Unable to load sensors data from ECU", ex);
			}

			// With false, the stored levels are kept and only the edit rights and bit flags are
			// refreshed.
			OnLevelGaugeChanged(false);
			UpdateTooltip();
		}

		protected override void OnConnected ()
		{
			OnInitialize ();
		}

		protected override void OnDisconnected()
		{
			base.OnDisconnected();
			IsCheckedGasTankButton = false;
			// Clears the live level and rebuilds the sensitivity table. With no query possible,
			// the full table is used.
			_gasTankLevelParameter.Value = decimal.Zero;
			FilterSensitivityList();
		}

		private void UpdateTooltip()
		{	
			var stopwatch = new Stopwatch();
			stopwatch.Start();
			try
			{
				if (InjectorModel != null)
				{
					_etalonTimeTooltip =
						() =>
							$"{InjectorModel.Title}\r\n45 L - {TimeSpan.FromSeconds(InjectorModel.TankSize)}\r\n1 L - {TimeSpan.FromSeconds(Convert.ToInt32(EtalonTime.TotalSeconds/45d))} ";
					OnPropertyChanged(() => EtalonTimeTooltip);
				}
			}
			catch (Exception exception)
			{
				LogService.WriteErrorLog(exception);
			}
			stopwatch.Stop();
			var time = stopwatch.Elapsed;
		}

		private void FilterSensitivityList()
		{
			// Firmware with function version below 5 gets only the rows that have no FwVersion.
			if (EcuControlService.CanQuery && EcuControlService.Connection.FunctionVersion < 5)
			{
				RpmSensitivityTable = ParameterTypeService.RpmSensitivityTable.Where(x => x.FwVersion == null).ToList();
			}
			else
			{
				RpmSensitivityTable = ParameterTypeService.RpmSensitivityTable.ToList();
			}

			OnPropertyChanged(() => RpmSensitivityTable);
		}

		protected override void OnDiagnosticElapsed()
		{
			try
			{
				var rpmValue = DiagnosticViewModels.FirstOrDefault(x => x.Key == "rpm");
				if(rpmValue != null)
				{
					EngineRpm = (int) rpmValue.Value;
				}

				try
				{
					if (EcuControlService.CanQuery)
					{
						// The last argument of the live-data request depends on the function
						// version and the gas-tank toggle.
						if (EcuControlService.GetFunctionVersion() >= 4 && IsCheckedGasTankButton)
						{
							EcuControlService.GetParameters((byte)EcuCommand.LiveData, new List<IEcuParameter> { _gasTankLevelParameter.Model }, 0x19);
							OnPropertyChanged(()=>GasTankLevel);
						}
						else
						{
							EcuControlService.GetParameters((byte)EcuCommand.LiveData, new List<IEcuParameter>{_gasTankLevelParameter.Model}, 0x18);
							OnPropertyChanged(()=>GasTankLevel);
						}
					}
				}
				catch (Exception){}
			}
			catch (Exception ex)
			{
				LogService.WriteErrorLog(ex);
			}
		}

		/// <summary>
		/// Calibration failed. It falls back to a sensitivity of 0.7, writes it, and leaves the
		/// message up for 3 s before closing the dialog.
		/// </summary>
		private void StopAutoSensitivityCalc(ProgressDialogController controller)
		{
			if (controller != null)
			{
				controller.SetMessage(Strings.SensitivityFailed);
				Sensitivity = 0.7m;
				WriteParameters();
				Thread.Sleep(3000);

				if (controller != null && controller.IsOpen)
				{
					controller.CloseAsync();
				}
			}
		}

		/// <summary>
		/// Sends one write per ECU command, grouping the parameters by their Command value.
		/// </summary>
		private void WriteParameters()
		{
			foreach (var group in Model.GroupBy(x => x.Command))
			{
				EcuControlService.SetParameters(group.Key, group.ToArray());
			}
		}

		private bool SetAutoSensitivityCommandCanExecute(object obj)
		{
			// Auto-calibration is offered only for signal wire 0x01 on a connected, idle ECU.
			return SignalWireId == 0x01 && !IsBusy && EcuControlService.CanQuery;
		}

		/// <summary>
		/// The calibration uses the first ClassicGaugeViewModel as its reading. Phase one raises
		/// sensitivity until that reading is non-zero. Phase two steps up three rows at a time
		/// until it reads zero again. Phase three steps back down until it is non-zero. The result
		/// is the row midway between the first and last working rows.
		/// </summary>
		private async void SetAutoSensitivityCommandExecute(object obj)
		{
			var minValue = RpmSensitivityTable.FirstOrDefault().Value;
			bool sensitivityIsSet = false;
			double sensitivityIndicator = RpmSensitivityTable.LastOrDefault().Value;
			string message = string.Empty;

			// Injectors are switched off before any sensitivity is written.
			EcuControlService.SwitchInjectors(false);
			Thread.Sleep(50);
			// The run continues off the UI thread, so its waits leave the dialog and the gauges live.
			var controller = await NotificationService.ShowProgress(Strings.SensitivityCalculation, Strings.Sensitivity).ConfigureAwait(false);
			try
			{
				IsBusy = true;
				_isAutoSensitivity = true;
				var delay = 2000;
				int current = 0;

				int down;

				RpmSensitivity = RpmSensitivityTable.FirstOrDefault(x => x.Value == minValue);
				WriteParameters();
				message = string.Format(Strings.CalcMinSensitivity, RpmSensitivity.Value).Replace(@"\n", Environment.NewLine);
				controller?.SetMessage(message);
				
				Thread.Sleep(delay);

				while (DiagnosticViewModels.OfType<ClassicGaugeViewModel>().FirstOrDefault().Value == 0)
				{
					delay = 500;
					
					for (int i = 1;
						i < RpmSensitivityTable.Count();
						i++)
					{
						RpmSensitivity = RpmSensitivityTable[i];
						WriteParameters();

						message = string.Format(Strings.CalcMinSensitivity, RpmSensitivity.Value.ToString("N1")).Replace(@"\n", Environment.NewLine);
						controller?.SetMessage(message);
						Thread.Sleep(delay);

						// When the top of the table is reached and there is still no reading, the
						// run fails.
						if (RpmSensitivity.Value >= sensitivityIndicator && DiagnosticViewModels.OfType<ClassicGaugeViewModel>().FirstOrDefault().Value == 0)
						{
							sensitivityIsSet = true;
							StopAutoSensitivityCalc(controller);
							return;
						}
						if (DiagnosticViewModels.OfType<ClassicGaugeViewModel>().FirstOrDefault().Value != 0)
						{
							break;
						}
					}
				}
				
				minValue = RpmSensitivity.Value;
				current = RpmSensitivityTable.IndexOf(RpmSensitivity);
				
				while (DiagnosticViewModels.OfType<ClassicGaugeViewModel>().FirstOrDefault().Value > 0)
				{
					delay = 2000;

					for (var up = 1;
						up < RpmSensitivityTable.Count();
						up += 3)
					{
						try
						{
							// An index past the end of the table is caught and replaced by the
							// last row.
							RpmSensitivity = RpmSensitivityTable[up + current];
						}
						catch
						{
							RpmSensitivity = RpmSensitivityTable.LastOrDefault();
						}
						WriteParameters();

						message = string.Format(Strings.CalcMaxSensitivity, minValue.ToString("N1"), RpmSensitivity.Value.ToString("N1")).Replace(@"\n", Environment.NewLine);
						controller?.SetMessage(message);
						WriteParameters();
						Thread.Sleep(delay);

						// A reading that is still present at the top row also ends the run with
						// the fallback value.
						if (RpmSensitivity.Value >= sensitivityIndicator && DiagnosticViewModels.OfType<ClassicGaugeViewModel>().FirstOrDefault().Value != 0)
						{
							sensitivityIsSet = true;
							StopAutoSensitivityCalc(controller);
							return;
						}
						if (DiagnosticViewModels.OfType<ClassicGaugeViewModel>().FirstOrDefault().Value == 0)
						{
							break;
						}
					}
				}
				down = RpmSensitivityTable.IndexOf(RpmSensitivity);

				while (DiagnosticViewModels.OfType<ClassicGaugeViewModel>().FirstOrDefault().Value == 0)
				{
					delay = 500;
					
					for (int i = down - 1;
						i >= current;
						i--)
					{
						try
						{
							RpmSensitivity = RpmSensitivityTable[i];
						}
						catch
						{
						}
						WriteParameters();
						message = string.Format(Strings.CalcMaxSensitivity, minValue.ToString("N1"), RpmSensitivity.Value.ToString("N1")).Replace(@"\n", Environment.NewLine);
						controller?.SetMessage(message);
						Thread.Sleep(delay);

						if (DiagnosticViewModels.OfType<ClassicGaugeViewModel>().FirstOrDefault().Value != 0)
						{
							break;
						}
					}
				}
				down = RpmSensitivityTable.IndexOf(RpmSensitivity);
				sensitivityIndicator = RpmSensitivity.Value;

				// Integer midpoint of the two indices. For example, 4 and 12 give row 8.
				var average = ((down - current) / 2) + current;
				RpmSensitivity = RpmSensitivityTable[average];
				WriteParameters();

			}
			catch (Exception exception)
			{
				LogService.WriteErrorLog(exception);
				sensitivityIsSet = true;
				StopAutoSensitivityCalc(controller);
			}
			finally
			{
				
				// On the failure path, StopAutoSensitivityCalc has already shown its message and
				// closed the dialog.
				if (!sensitivityIsSet)
				{
					message = string.Format(Strings.SensitivityCalcFinished, minValue.ToString("N1"), sensitivityIndicator.ToString("N1"), RpmSensitivity.Value.ToString("N1")).Replace(@"\n", Environment.NewLine);
					if (controller != null && controller.IsOpen)
					{
						controller.SetMessage(message);
						Thread.Sleep(3000);
						await controller.CloseAsync();
					}
				}
				_isAutoSensitivity = false;
				IsBusy = false;
			}
		}

		#region GasTankClick
		private bool GasTankClickCommandCommandCanExecute(object obj)
		{
			return !IsBusy &&
				EcuControlService.CanQuery &&
				EcuControlService.GetFunctionVersion() >= 4;
		}

		/// <summary>
		/// Toggles which live-data variant OnDiagnosticElapsed requests.
		/// </summary>
		private void GasTankClickCommandCommandExecute(object obj)
		{
			IsCheckedGasTankButton = !IsCheckedGasTankButton;
		}

		public ICommand GasTankClickCommand { get; set; }
		#endregion
	}
}
