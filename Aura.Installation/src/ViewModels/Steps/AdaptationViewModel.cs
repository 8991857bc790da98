/*
 * Builds and maintains the adaptation step's four 16-by-16 grids: petrol points, gas points, the
 * deviation between them and the correction table. Each flat parameter list is cut into 16 rows of
 * 16 cells that share one set of column and row headers. OnInitialize loads the adaptation
 * settings and the tables, from the ECU while CanQuery is true and from the driver profile
 * otherwise, and only when the function version is 5 or more. The _initialized flag chooses
 * between a full table reload and a header-only refresh. The connect, disconnect, refresh and
 * correction-reset paths clear that flag and rerun OnInitialize. Edits reach the ECU through
 * ParametersWrite, and single rows are re-read through UpdateCollectedTimePoints.
 */
namespace Aura.Installation.ViewModels.Steps
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.Threading.Tasks;
	using System.Windows.Input;
	using System.Windows.Media;

	using MahApps.Metro.Controls.Dialogs;

	using Aura.Comm;
	using Aura.Comm.Models.ECU;
	using Aura.Comm.ViewModels;
	using Aura.Core;
	using Aura.Core.Common;
	using Aura.Core.Common.Interfaces;
	using Aura.Core.Models;
	using Aura.Core.MVVM;
	using Aura.Core.Services;
	using Aura.Installation.Models;
	using Aura.Installation.Models.Adaptation;
	using Aura.Installation.Resources;

	/// <summary>
	/// Several other views are wired to this instance through static delegates set in the
	/// constructor. Because of that, the most recently constructed instance is the one that
	/// receives those callbacks.
	/// </summary>
	public class AdaptationViewModel : StepViewModel
	{
		/// <summary>
		/// This flag is true once every table has been fully loaded for the current function
		/// version. Clearing it makes the next OnInitialize reload everything instead of refreshing
		/// only the headers.
		/// </summary>
		private bool _initialized;
		private MMAdaptivityMethod _adaptivityMethodModel;
		/// <summary>
		/// Holds the function version seen by the previous OnInitialize. A different value read
		/// from the ECU clears _initialized.
		/// </summary>
		private int _function_version;

		public Action ChangeItemSourse;
		public bool HandleMethodSelection;
		public bool Init;
		public Aura.Installation.Models.Adaptation.AdaptType Table = Aura.Installation.Models.Adaptation.AdaptType.Deviation;

		/// <summary>
		/// This is the default highlight colour. SetSelectionBrush replaces it when the theme
		/// callback fires.
		/// </summary>
		public SolidColorBrush SelectionBrush =
			new SolidColorBrush(Color.FromRgb(200, 251, 254));

		public AdaptationViewModel()
		{
			this.PetrolAdaptMap = new ThreadSafeObservableCollection<AdaptMapRow>();
			this.GasAdaptMap = new ThreadSafeObservableCollection<AdaptMapRow>();
			this.DeviationAdaptMap = new ThreadSafeObservableCollection<AdaptMapRow>();
			this.CorrectionMap = new ThreadSafeObservableCollection<CorrectionMapRow>();

			this.AdaptColumnHeaders = new List<AdaptMapColumnHeader>();
			this.AdaptRowHeaders = new List<AdaptMapRowHeader>();

			// The column headers are read first because every grid row below takes its column
			// header by row index.
			this.AdaptColumnHeaderModel = this.EcuParameterService
				.GetCommandParameters(EcuCommand.Read_Column_Header)
				.ToList();

			this.AddRange(this.AdaptColumnHeaderModel);
			
			foreach (var item in this.AdaptColumnHeaderModel)
				this.AdaptColumnHeaders.Add(new AdaptMapColumnHeader(item) { Parent = this });

			this.AdaptRowHeaderModel = this.EcuParameterService
				.GetCommandParameters(EcuCommand.Read_Row_Header)
				.ToList();

			this.AddRange(this.AdaptRowHeaderModel);

			foreach (var item in this.AdaptRowHeaderModel)
				this.AdaptRowHeaders.Add(new AdaptMapRowHeader(item) { Parent = this });

			// Row header values are computed from the engine type before any grid row is built.
			// The ECU can overwrite them later in OnInitialize.
			this.CalculateRowHraders();

			// The points are sorted by Id so that list position i is the row-major cell i, that is
			// row i / 16 and column i % 16.
			this.AdaptPetrolMapModel = this.EcuParameterService
				.GetCommandParameters(EcuCommand.Read_Collected_Petrol_Points)
				.OrderBy(x => x.Id).ToList();

			this.AddRange(this.AdaptPetrolMapModel);

			// Row i takes items i*16 to i*16+15, so row 2 gets items 32 to 47. Indexing the
			// headers by i requires at least 16 column headers and 16 row headers; fewer throws.
			for (var i = 0; i < 16; i++)
				this.PetrolAdaptMap
					.Add(new AdaptMapRow(this.AdaptPetrolMapModel.Skip(i * 16).Take(16).ToArray()) 
					{ 
						Parent = this,
						AdaptType = AdaptType.Petrol,
						ColumnHeader = this.AdaptColumnHeaders[i], 
						RowHeader = this.AdaptRowHeaders[i] 
					});

			this.AdaptGasMapModel = this.EcuParameterService
				.GetCommandParameters(EcuCommand.Read_Collected_Gas_Points)
				.OrderBy(x => x.Id).ToList();

			this.AddRange(this.AdaptGasMapModel);

			for (var i = 0; i < 16; i++)
				this.GasAdaptMap
					.Add(new AdaptMapRow(this.AdaptGasMapModel.Skip(i * 16).Take(16).ToArray()) 
					{ 
						Parent = this,
						AdaptType = AdaptType.Gas,
						ColumnHeader = this.AdaptColumnHeaders[i], 
						RowHeader = this.AdaptRowHeaders[i] 
					});

			// Deviation parameters are not read from the ECU. One is built per petrol point, and
			// the keys run from adapt_deviation_map42 for index 0 upward.
			this.DeviatonMapModel = new List<IEcuParameter>();

			for (var i = 0; i < this.AdaptPetrolMapModel.Count; i++) 
			{
				// If either list has no item at index i, the exception skips that point and no
				// parameter is added for it.
				try
				{
					var pValue = this.AdaptPetrolMapModel[i].Value;
					var gValue = this.AdaptGasMapModel[i].Value;
					long deviaion = 0;
					AdaptCellValue cellValue = AdaptCellValue.None;

					// Cells are classified as follows: both values non-zero gives DeviationType,
					// only petrol gives PetrolType, only gas gives GasType, and both zero stays
					// None with value 0.
					if (pValue != 0 && gValue != 0)
					{
						// Here the value is the raw difference, so petrol 5200 and gas 4800 give
						// 400. PrepareDeviationTable later overwrites it with a percentage.
						deviaion = pValue - gValue;
						cellValue = AdaptCellValue.DeviationType;
					}
					else if (pValue != 0 && gValue == 0)
					{
						cellValue = AdaptCellValue.PetrolType;
					}
					else if (pValue == 0 && gValue != 0)
					{
						cellValue = AdaptCellValue.GasType;
					}

					var parameter = new EcuParameter
					{
						Value = deviaion,
						Parentid = (int)EcuCommand.Read_Deviation_Map,
						Key = string.Format("adapt_deviation_map{0}", i + 42),
						Divider = 1M,
						AdditionalData = cellValue
					};

					this.DeviatonMapModel.Add(parameter);
				}
				catch
				{
					continue;
				}
			}

			for (var i = 0; i < 16; i++)
				this.DeviationAdaptMap
					.Add(new AdaptMapRow(this.DeviatonMapModel.Skip(i * 16).Take(16).ToArray()) 
					{ 
						Parent = this,
						AdaptType = AdaptType.Deviation,
						ColumnHeader = this.AdaptColumnHeaders[i], 
						RowHeader = this.AdaptRowHeaders[i] 
					});

			this.CorrectionMapModel = this.EcuParameterService
				.GetCommandParameters(EcuCommand.Read_Correction_Table)
				.OrderBy(x => x.Id).ToList();

			this.AddRange(this.CorrectionMapModel);

			for (var i = 0; i < 16; i++)
				this.CorrectionMap
					.Add(new CorrectionMapRow(this.CorrectionMapModel.Skip(i * 16).Take(16).ToArray()) 
					{ 
						Parent = this,
						ColumnHeader = this.AdaptColumnHeaders[i], 
						RowHeader = this.AdaptRowHeaders[i]
					});

			// The first known method is the starting selection until the ECU or profile value is
			// mapped in the AdaptivityMethod getter.
			this.MMAdaptivityMethod = ParameterTypeService.MMAdaptivityMethod;
			this._adaptivityMethodModel = this.MMAdaptivityMethod.FirstOrDefault();

			// Settings and progress parameters share one list. Every key-based property below
			// searches this combined list.
			this.MMSettingsModel = this.EcuParameterService
				.GetCommandParameters(EcuCommand.Read_Adaptation_Settings).ToList();

			this.MMSettingsModel.AddRange(this.EcuParameterService
				.GetCommandParameters(EcuCommand.Read_Adaptation_Progress).ToList());

			// The rpm and presscol values in this filter feed DrawPoint in OnDiagnosticElapsed.
			this.SetDiagnosticFilter("injectorcontrol", "allparameters", "rpm", "gasavg", "injectortiming", 
				"presscol", "diffpress", "tempgas", "tempvap", "pressvap", "volt", "correction", "gastank_level", "lambda");

			this.RecalculateColumnHeadersCommand = new AsyncCommand(this.RecalculateColumnHeadersComandExecute, this.RecalculateColumnHeadersComandCanExecute);

			this.RecalculateRowHeadersCommand = new AsyncCommand(this.RecalculateRowHeadersCommandExecute, this.RecalculateRowHeadersCommandCanExecute);

			this.UpdateTablesCommand = new AsyncCommand(this.UpdateTablesCommandExecute, this.UpdateTablesCommandCanExecute);

			this.SetAdaptationCommand = new AsyncCommand(this.SetAdaptationCommandExecute, this.SetAdaptationCommandCanExecute);

			// The configuration step calls this back when it needs the row headers recalculated
			// from the engine type.
			ConfigurationViewModel.ResetAdaptTableHeaders = this.ResetAdaptTableRowHeaders;

			// When the communication module invokes this callback, the selection brush is
			// recoloured and every grid is redrawn. The target argument is ignored.
			CommunicationModule.ColorAdaptView = this.ColorAdaptView;
		}

		/// <summary>
		/// This event is raised with rpm and collector pressure on each diagnostic tick, and with
		/// (0, 0) on disconnect.
		/// </summary>
		public event DrawPointHandler DrawPoint;

		public IEnumerable<MMAdaptivityMethod> MMAdaptivityMethod { get; }

		public List<IEcuParameter> MMSettingsModel { get; set; }

		public ThreadSafeObservableCollection<AdaptMapRow> PetrolAdaptMap { get; }

		public ThreadSafeObservableCollection<AdaptMapRow> GasAdaptMap { get; }

		public ThreadSafeObservableCollection<AdaptMapRow> DeviationAdaptMap { get; }

		public ThreadSafeObservableCollection<CorrectionMapRow> CorrectionMap { get; }

		public List<IEcuParameter> AdaptRowHeaderModel { get; set; }

		public List<IEcuParameter> AdaptColumnHeaderModel { get; set; }

		public List<IEcuParameter> AdaptPetrolMapModel { get; set; }

		public List<IEcuParameter> AdaptGasMapModel { get; set; }

		public List<IEcuParameter> DeviatonMapModel { get; set; }

		public List<IEcuParameter> CorrectionMapModel { get; set; }

		public List<AdaptMapColumnHeader> AdaptColumnHeaders { get; private set; }

		public List<AdaptMapRowHeader> AdaptRowHeaders { get; private set; }

		public bool IsRecalculating { get; private set; }

		public ICommand SetAdaptationCommand { get; private set; }

		public ICommand RecalculateColumnHeadersCommand { get; private set; }

		public ICommand RecalculateRowHeadersCommand { get; private set; }

		public ICommand UpdateTablesCommand { get; private set; }

		public bool IsEnabledHeaders { get; set; }

		public int FastGridRowHeight { get; set; }

		/// <summary>
		/// There is no null check here, so MMSettingsModel must contain adaptation_progress_status
		/// or the getter throws NullReferenceException.
		/// </summary>
		public long AdaptationProgressId
		{
			get
			{
				return this.MMSettingsModel.FirstOrDefault(x => x.Key == "adaptation_progress_status").Value;
			}
		}

		public long AdaptivityMethodId
		{
			get
			{
				return this.MMSettingsModel.FirstOrDefault(x => x.Key == "adaptivity_method").Value;
			}
		}

		/// <summary>
		/// The adaptation counts as stopped whenever the ECU cannot be queried, or when progress is
		/// at or below Stopped.
		/// </summary>
		public bool IsStoppedAdaptation
		{
			get
			{
				if (this.EcuControlService.CanQuery && this.AdaptationProgressId > (long)MMAdaptivityProgress.Stopped)
					return false;

				return true;
			}
		}

		/// <summary>
		/// The table is locked only while connected, and then only if adaptation is running or
		/// headers are disabled. OnInitialize disables headers for function versions below 5.
		/// </summary>
		public bool IsCorrectionTableLocked
		{
			get
			{
				if (this.EcuControlService.CanQuery &&
					(this.AdaptationProgressId > (long)MMAdaptivityProgress.Stopped || !this.IsEnabledHeaders))
					return true;

				return false;
			}
		}

		public int AdaptivityMaxCorrection { get; set; }

		public int OffsetMethod { get; set; }

		public MMAdaptivityTolerance AdaptivityTolerance { get; set; }

		/// <summary>
		/// This uses ValueDivided, the value after its divider is applied, not the raw stored
		/// value.
		/// </summary>
		public double StabilityTime
		{
			get
			{
				return (double)this.MMSettingsModel.FirstOrDefault(x => x.Key == "stability_time").ValueDivided;
			}
		}

		/// <summary>
		/// The getter maps the stored adaptivity_method number to the matching method item and
		/// caches it. It returns null when no item has that Value.
		/// </summary>
		public MMAdaptivityMethod AdaptivityMethod
		{
			get
			{
				var model = this.MMSettingsModel.FirstOrDefault(x => x.Key == "adaptivity_method");

				return _adaptivityMethodModel = this.MMAdaptivityMethod.FirstOrDefault(x => x.Value == model.Value);
			}

			// The setter only changes the local setting, the bindings, the shared method id and
			// the icon. Writing the setting to the ECU happens separately in
			// OnAdaptationMethodChanged. A null value throws.
			set
			{
				this.HandleMethodSelection = true;
				this._adaptivityMethodModel = value;

				this.MMSettingsModel.FirstOrDefault(x => x.Key == "adaptivity_method").Value = _adaptivityMethodModel.Value;
				this.OnPropertyChanged(() => this.AdaptivityMethod);
				this.OnPropertyChanged(() => this.AdaptivityMethodId);

				AppView.Instance.AdaptationMethodId = this.AdaptivityMethodId;
				this.ColorAdaptationIcon();
			}
		}

		/// <summary>
		/// Setting this raises no change notification.
		/// </summary>
		public int Function_Version
		{
			get
			{
				return this._function_version;
			}
			set
			{
				if (this._function_version != value)
				{
					this._function_version = value;
				}
			}
		}

		private bool _isEnabledChangeValuesButton;

		public bool IsEnabledChangeValuesButton
		{
			get
			{
				return this._isEnabledChangeValuesButton;
			}
			set
			{

				this._isEnabledChangeValuesButton = value;
				this.OnPropertyChanged(() => this.IsEnabledChangeValuesButton);
			}
		}

		/// <summary>
		/// Returns true when the user declines, which signals the caller to cancel the method
		/// change. Confirming redraws the grids and returns false.
		/// </summary>
		public async Task<bool> CanceledChangedMethodAsync()
		{
			var result = await NotificationService
					.ShowAskMessage(Strings.AskChangeAdaptMethod, Strings.AdapationTtile, MessageDialogStyle.AffirmativeAndNegative);

			if (result != MessageDialogResult.Affirmative)
				return true;

			this.Invalidate();

			return false;
		}

		/// <summary>
		/// Grid controls are told to redraw through the event aggregator, and the type argument
		/// selects how hard they redraw.
		/// </summary>
		private void OnInvalidate(InvalidateEvent type)
		{
			this.EventAggregator.GetEvent<InvalidateGridEvent>().Publish(type);
		}

		private void ColorAdaptView(string target)
		{
			this.SetSelectionBrush();
			this.Invalidate();
		}

		/// <summary>
		/// Only the Dark and Light theme names change the brush. Any other name keeps the current
		/// one.
		/// </summary>
		private void SetSelectionBrush()
		{
			if (CommunicationModule.ThemeName == "Dark")
				this.SelectionBrush = new SolidColorBrush(Colors.White)
				{
					Opacity = 0.3
				};

			else if (CommunicationModule.ThemeName == "Light")
				this.SelectionBrush = new SolidColorBrush(Color.FromRgb(75, 185, 134))
				{
					Opacity = 0.23
				};
		}

		/// <summary>
		/// Initializes this instance.
		/// </summary>
		protected override void OnInitialize()
		{
			var stopwatch = new Stopwatch();
			stopwatch.Start();

			// The version is read fresh from the ECU on every call. Versions below 5 skip all
			// settings and table loading.
			var function_Version = this.EcuControlService.GetFunctionVersion();

			this.Init = true;

			if (function_Version >= 5)
			{
				var barParams = new Stopwatch();
				barParams.Start();

				if (this.EcuControlService.CanQuery)
				{
					// Each command is requested with only the parameters that belong to it, which
					// are filtered from the combined settings list.
					this.GetParameters((byte)EcuCommand.Read_Adaptation_Settings, 
						this.MMSettingsModel.Where(x => x.Command == (byte)EcuCommand.Read_Adaptation_Settings).ToList());

					this.GetParameters((byte)EcuCommand.Read_Adaptation_Progress, 
						this.MMSettingsModel.Where(x => x.Command == (byte)EcuCommand.Read_Adaptation_Progress).ToList());
				}
				else
				{
					DriverProfileService.LoadAllPassedParameters(this.MMSettingsModel);
				}

				barParams.Stop();
				var barParams1 = barParams.Elapsed;

				this.OnPropertyChanged(() => this.AdaptivityMethod);
				this.OnPropertyChanged(() => this.StabilityTime);

				// A missing key throws here. In that case the tolerance falls back to the item
				// whose Value is 10, while the offset and maximum correction keep their previous
				// values.
				try
				{
					this.OffsetMethod = (int)this.MMSettingsModel.FirstOrDefault(x => x.Key == "offset_method").Value;
					this.AdaptivityTolerance = ParameterTypeService.MMAdaptivityTolerance
						.FirstOrDefault(x => x.Value == this.MMSettingsModel.FirstOrDefault(y => y.Key == "adaptivity_tolerance").Value);
					
					this.AdaptivityMaxCorrection = (int)this.MMSettingsModel.FirstOrDefault(x => x.Key == "adaptivity_max_correction").Value;

				}
				catch (Exception)
				{
					this.AdaptivityTolerance = ParameterTypeService.MMAdaptivityTolerance.FirstOrDefault(x => x.Value == 10);
				}

				this.ColorAdaptationIcon();

				this.IsEnabledHeaders = true;
			}
			else
			{
				this.IsEnabledHeaders = false;
				this.OnPropertyChanged(() => this.IsStoppedAdaptation);
			}

			// A different version invalidates the loaded tables, so the first branch below
			// performs a full reload.
			if (function_Version != this.Function_Version)
			{
				this.Function_Version = function_Version;
				this._initialized = false;
			}

			// This is the full-reload path. Headers are read first because InitializeTables uses
			// them for the cell tooltips, and the flag is set before loading.
			if (!this._initialized && function_Version >= 5)
			{
				if (this.EcuControlService.CanQuery)
				{
					this.GetParameters((byte)EcuCommand.Read_Column_Header, this.AdaptColumnHeaderModel);
					this.GetParameters((byte)EcuCommand.Read_Row_Header, this.AdaptRowHeaderModel);
				}

				this._initialized = true;
				this.InitializeTables();
				this.OnInvalidate(InvalidateEvent.Hard);

				// After a connected full reload, the freshly read values are stored in the driver
				// profile.
				if (this.EcuControlService.CanQuery)
					this.SetProfileParameters();
			}

			else if (function_Version >= 5)
			{
				var watch1 = new Stopwatch();
				watch1.Start();
				var worker = new BackgroundWorker();

				worker.DoWork += (o, ea) =>
				{
					if (!this.EcuControlService.CanQuery)
					{
						this.CalculateRowHraders();
					}
					else
					{
						this.GetParameters((byte)EcuCommand.Read_Column_Header, this.AdaptColumnHeaderModel);
						this.GetParameters((byte)EcuCommand.Read_Row_Header, this.AdaptRowHeaderModel);
					}

					this.OnInvalidate(InvalidateEvent.Hard);
				};

				worker.RunWorkerCompleted += (o, ea) =>
				{
					this.IsBusy = false;
				};

				this.IsBusy = true;
				worker.RunWorkerAsync();

				watch1.Stop();
				var ts = watch1.Elapsed;
			}

			else
			{

				// For versions below 5, the tables are cleared and the deviation table is
				// recomputed from the cleared values. The adaptivity method setting is forced to
				// 1.
				if (function_Version < 5)
				{
					this.ClearTables();
					this.PrepareDeviationTable();

					this.MMSettingsModel.FirstOrDefault(x => x.Key == "adaptivity_method").Value = 1;

					this.ColorAdaptationIcon();
				}

				this.OnPropertyChanged(() => this.IsStoppedAdaptation);
			}

			this.OnPropertyChanged(() => this.AdaptationProgressId);
			this.OnPropertyChanged(() => this.AdaptivityMethodId);
			this.OnPropertyChanged(() => this.IsCorrectionTableLocked);

			// Every branch has finished updating values before this call.
			this.BeginEdit();

			stopwatch.Stop();
			var ts_ = stopwatch.Elapsed;
		}

		/// <summary>
		/// A progress value above 1 passes false to the status icon callback. A value of 1 or less,
		/// or a missing progress parameter, passes true.
		/// </summary>
		private void ColorAdaptationIcon()
		{
			var progress = this.MMSettingsModel.FirstOrDefault(x => x.Key == "adaptation_progress_status");

			AppView.Instance.AdaptationMethodId = this.AdaptivityMethodId;

			if (progress != null)
			{
				if (progress.Value > 1)
					CommunicationStatusViewModel.ColorAdaptationIcon?.Invoke(false);
				else
					CommunicationStatusViewModel.ColorAdaptationIcon?.Invoke(true);
			}
			else
			{
				CommunicationStatusViewModel.ColorAdaptationIcon?.Invoke(true);
			}
		}

		/// <summary>
		/// Offline, the tables come from the profile, so a profile change must force the next
		/// OnInitialize to reload them fully.
		/// </summary>
		public override void DriverProfileChangedFired(DriverProfile obj)
		{
			if (!this.EcuControlService.CanQuery)
			{
				this._initialized = false;
			}

			base.DriverProfileChangedFired(obj);
		}

		/// <summary>
		/// Connected, the settings are written and then read back, and any failure is swallowed.
		/// The profile is updated in both cases.
		/// </summary>
		public void OnAdaptationMethodChanged()
		{
			if (this.EcuControlService.CanQuery)
			{
				try
				{
					this.EcuControlService.SetParameters((byte)EcuCommand.Read_Adaptation_Settings, this.MMSettingsModel);
					this.GetParameters((int)EcuCommand.Read_Adaptation_Settings, this.MMSettingsModel);
				}
				catch { }
			}
			DriverProfileService.UpdateProfileParameters(this.MMSettingsModel);
		}

		/// <summary>
		/// Re-reads row index (0 to 15) of the chosen table; the ECU receives the row number as
		/// index + 1. It returns true if any row was refreshed. Time tables are refreshed only when
		/// the method Id is above 1, and the correction row only when the method Id is above 2 and
		/// progress is above 1. Any exception returns false.
		/// </summary>
		public bool UpdateCollectedTimePoints(AdaptType tableType, int index)
		{
			// Код ниже позволит обновлять данные после полной "загрузки" адаптации
			var result = false;

			if (this.EcuControlService.CanQuery)
			{
				try
				{
					if (this.AdaptivityMethod != null)
					{
						var progress = this.MMSettingsModel
							.FirstOrDefault(x => x.Key == "adaptation_progress_status").Value;

						if (this.AdaptivityMethod.Id > 1)
						{
							var parameterP = this.MMSettingsModel
							.FirstOrDefault(x => x.Key == "map_collect_petrol_time");
							var parameterG = this.MMSettingsModel
								.FirstOrDefault(x => x.Key == "map_collect_gas_time");


							switch (tableType)
							{
								case AdaptType.Petrol:

									// Petrol is refreshed while its collect time is positive, or
									// when progress is Loaded. Gas below needs a positive gas
									// collect time.
									if (parameterP.Value <= 0 && progress != (long)MMAdaptivityProgress.Loaded)
										break;

									var petrolMapRow = PetrolAdaptMap[index];
									this.GetParameters((byte)EcuCommand.Read_Collected_Petrol_Points, petrolMapRow.Model, new[] { (byte)(index + 1) });
									this.UpdateRowTooltip(petrolMapRow.Model, index);
									petrolMapRow.InvalidateValue();

									result = true;

									break;

								case AdaptType.Gas:

									if (parameterG.Value <= 0)
										break;

									var gasMapRow = GasAdaptMap[index];
									this.GetParameters((byte)EcuCommand.Read_Collected_Gas_Points, gasMapRow.Model, new[] { (byte)(index + 1) });
									this.UpdateRowTooltip(gasMapRow.Model, index);
									gasMapRow.InvalidateValue();

									result = true;

									break;

								case AdaptType.Deviation:

									if (parameterG.Value > 0 || parameterP.Value > 0 || progress == (long)MMAdaptivityProgress.Loaded)
									{
										// From function version 5 the set working mode decides
										// which source row is re-read. Older versions use the
										// current mode. GSI and GSM both re-read the gas row.
										var state = this.EcuControlService.GetWorkingMode();

										var currentMode = state.CurrentWorkingMode;

										if (this.Function_Version >= 5)
											currentMode = state.SetWorkingMode;

										switch (currentMode)
										{
											case Aura.Core.Services.WorkingMode.GSI:
												var deviationRowGPetrol = GasAdaptMap[index];
												this.GetParameters((byte)EcuCommand.Read_Collected_Gas_Points, deviationRowGPetrol.Model, new[] { (byte)(index + 1) });
												break;

											case Aura.Core.Services.WorkingMode.GSM:
												var deviationRowG = GasAdaptMap[index];
												this.GetParameters((byte)EcuCommand.Read_Collected_Gas_Points, deviationRowG.Model, new[] { (byte)(index + 1) });
												break;

											case Aura.Core.Services.WorkingMode.Petrol:
												var deviationRowP = PetrolAdaptMap[index];
												this.GetParameters((byte)EcuCommand.Read_Collected_Petrol_Points, deviationRowP.Model, new[] { (byte)(index + 1) });
												break;
										}

										this.DeviationAdaptMap[index].InvalidateValue();

										// The whole deviation table is recomputed, not just this
										// row, because PrepareDeviationTable always walks every
										// point.
										this.PrepareDeviationTable();

										result = true;
									}

									break;
							}
						}

						if (this.AdaptivityMethod.Id > 2 && progress > 1)
						{
							var correctionMapRow = CorrectionMap[index];

							this.GetParameters((byte)EcuCommand.Read_Correction_Table, correctionMapRow.Model, new[] { (byte)(index + 1) });

							correctionMapRow.InvalidateValue();

							result = true;
						}
					}
				}
				catch
				{
					result = false;
				}
			}

			return result;
		}

		/// <summary>
		/// Cell i of the row maps to flat index rowId*16 + i. Petrol and gas cells share one
		/// tooltip dictionary. For petrol 5200 and gas 4800, P-G_time is 400 / 1000 = 0.4.
		/// </summary>
		private void UpdateRowTooltip(IList<IEcuParameter> rowModel, int rowId)
		{
			var petrolBaseId = rowId * 16;

			for (var i = 0; i < rowModel.Count; i++)
			{
				try
				{
					var pValue = this.AdaptPetrolMapModel[petrolBaseId + i].Value;
					var gValue = this.AdaptGasMapModel[petrolBaseId + i].Value;

					var rpm_id = i % 16;

					var attach = new Dictionary<string, double>
					{
						{ "BAR", (double) this.AdaptRowHeaders[rowId].Value },
						{ "RPM", this.AdaptColumnHeaders[rpm_id].Value },
						{ "P", pValue },
						{ "G", gValue },
						{ "P-G_time", Math.Round((pValue - gValue) / 1000d, 2)}
					};

					this.PetrolAdaptMap[rowId].Cells[rpm_id].AdditionalData = attach;
					this.GasAdaptMap[rowId].Cells[rpm_id].AdditionalData = attach;
				}
				catch
				{ }
			}
		}

		/// <summary>
		/// All four grids are cleaned, and the resulting state is then saved to the driver profile.
		/// </summary>
		private void ClearTables()
		{
			foreach (var item in this.CorrectionMap)
			{
				item.Clean();
			}

			foreach (var item in this.PetrolAdaptMap)
			{
				item.Clean();
			}

			foreach (var item in this.GasAdaptMap)
			{
				item.Clean();
			}

			foreach (var item in this.DeviationAdaptMap)
			{
				item.Clean();
			}

			this.SetProfileParameters();
		}

		/// <summary>
		/// Calculates the row hraders.
		/// </summary>
		private void CalculateRowHraders()
		{
			this.InitializeEngineType();

			if (this.EngineType.Value == 1)
			{
				var baseValue = 12L;
				for (int i = 0; i < this.AdaptRowHeaderModel.Count; i++)
				{
					this.AdaptRowHeaderModel[i].Value = baseValue;
					baseValue += 12;
				}
			}
			else
			{
				var baseValue = 6L;
				for (int i = 0; i < this.AdaptRowHeaderModel.Count; i++)
				{
					this.AdaptRowHeaderModel[i].Value = baseValue;
					baseValue += 6;
				}
			}

			this.Invalidate();
		}

		/// <summary>
		/// This is called back from the configuration step. The recomputed headers go through
		/// ParametersWrite when connected and are always stored in the profile.
		/// </summary>
		private void ResetAdaptTableRowHeaders()
		{
			this.CalculateRowHraders();

			if (this.EcuControlService.CanQuery)
				this.ParametersWrite();

			this.SetProfileParameters(this.AdaptRowHeaderModel);

			this.Invalidate();
		}

		/// <summary>
		/// Invalidates UI Depended elements
		/// </summary>
		private void Invalidate()
		{
			foreach (var item in this.AdaptColumnHeaders)
				item.Invalidate();

			foreach (var item in this.AdaptRowHeaders)
				item.Invalidate();

			foreach (var item in this.PetrolAdaptMap)
				item.InvalidateValue();

			foreach (var item in this.GasAdaptMap)
				item.InvalidateValue();

			foreach (var item in this.DeviationAdaptMap)
				item.InvalidateValue();

			foreach (var item in this.CorrectionMap)
				item.Invalidate();
		}

		/// <summary>
		/// Called when [diagnostic elapsed].
		/// </summary>
		protected override void OnDiagnosticElapsed()
		{
			// The chart point is drawn only for version 5 and above. Pressure is rounded to two
			// decimals, and failures such as a missing diagnostic value are logged.
			if (this.Function_Version >= 5)
			{
				try
				{
					var rpm = this.DiagnosticViewModels.Find("rpm");
					var press = this.DiagnosticViewModels.Find("presscol");

					this.DrawPoint?.Invoke(rpm.Value, Math.Round(press.Value, 2));
				}
				catch (Exception e)
				{
					this.LogService.WriteErrorLog(e);
				}
			}
		}

		/// <summary>
		/// Called when [connected].
		/// </summary>
		protected override void OnConnected()
		{
			// Clearing the flag makes the re-run a full reload for the new connection.
			this._initialized = false;
			this.OnInitialize();
			this.OnInvalidate(InvalidateEvent.Hard);
		}

		/// <summary>
		/// Called when [disconnected].
		/// </summary>
		protected override void OnDisconnected()
		{
			base.OnDisconnected();

			// Progress is forced to Stopped before re-initialising. This lets the offline state
			// unlock the tables and recolour the icon.
			this.MMSettingsModel.FirstOrDefault(x => x.Key == "adaptation_progress_status").Value = (long)MMAdaptivityProgress.Stopped;

			this._initialized = false;
			this.OnInitialize();
			this.OnInvalidate(InvalidateEvent.Hard);

			// The live operating-point marker is reset to the origin.
			this.DrawPoint?.Invoke(0, 0);
		}

		/// <summary>
		/// Initializes the tables.
		/// </summary>
		private void InitializeTables()
		{
			var watch = new Stopwatch();
			watch.Start();

			var tolerance = (double)this.MMSettingsModel.FirstOrDefault(x => x.Key == "adaptivity_tolerance").ValueDivided;

			var t_val = (double)this.MMSettingsModel.FirstOrDefault(x => x.Key == "adaptivity_tolerance").ValueDivided;

			if (!this.EcuControlService.CanQuery)
			{
				DriverProfileService.LoadAllPassedParameters(this.Model);
			}
			else
			{
				// Загрузка данных ECU в таблицу
				for (var i = 0; i < this.PetrolAdaptMap.Count; i++)
				{
					var petrolRow = this.PetrolAdaptMap[i];

					if (!this.EcuControlService.CanQuery)
					{
						this.GetParameters((byte)EcuCommand.Read_Collected_Petrol_Points,
							this.AdaptPetrolMapModel);
						break;
					}

					this.GetParameters((byte)EcuCommand.Read_Collected_Petrol_Points, petrolRow.Model, new[] { (byte)(i + 1) });
				}

				for (var i = 0; i < this.GasAdaptMap.Count; i++)
				{
					if (!this.EcuControlService.CanQuery)
					{
						this.GetParameters((byte)EcuCommand.Read_Collected_Gas_Points, this.AdaptGasMapModel);
						break;
					}

					var gasRow = this.GasAdaptMap[i];
					this.GetParameters((byte)EcuCommand.Read_Collected_Gas_Points, gasRow.Model, new[] { (byte)(i + 1) });
				}

				for (var i = 0; i < this.CorrectionMap.Count; i++)
				{
					if (!this.EcuControlService.CanQuery)
					{
						this.GetParameters((byte)EcuCommand.Read_Correction_Table, this.CorrectionMapModel);
						break;
					}

					var correctionRow = this.CorrectionMap[i];
					this.GetParameters((byte)EcuCommand.Read_Correction_Table, correctionRow.Model, new[] { (byte)(i + 1) });
				}
			}

			// Flat index i maps to row i / 16 and column i % 16, so i = 37 gives row 2, column 5.
			for (var i = 0; i < this.AdaptPetrolMapModel.Count; i++)
			{
				try
				{
					var pValue = this.AdaptPetrolMapModel[i].Value;
					var gValue = this.AdaptGasMapModel[i].Value;

					var row_id = i / 16;
					var rpm_id = i % 16;

					var attach = new Dictionary<string, double>
					{
						{ "BAR", (double) this.AdaptRowHeaders[row_id].Value },
						{ "RPM", this.AdaptColumnHeaders[rpm_id].Value },
						{ "P", pValue },
						{ "G", gValue },
						{ "P-G_time", Math.Round((pValue - gValue) / 1000d, 2) }
					};

					this.PetrolAdaptMap[row_id].Cells[rpm_id].AdditionalData = attach;
					this.GasAdaptMap[row_id].Cells[rpm_id].AdditionalData = attach;
				}
				catch {}
			}

			if (this.EcuControlService.CanQuery)
			{
				// This counts the correction cells whose value masked with 127 is not 51.
				// Resetting writes 51 to every cell, so a freshly reset table counts 0.
				var value = this.CorrectionMapModel
					.Where(x => (x.Value & 127) != 51).Count();

				AppView.Instance.CorrectionsCellsFilled = value;

				this.ColorAdaptationIcon();
			}

			this.PrepareDeviationTable();
			watch.Stop();
			var ll = watch.Elapsed;
		}

		/// <summary>
		/// Recomputes every deviation cell as a truncated integer percentage of petrol, (p - g) *
		/// 100 / p. Petrol 5200 and gas 4800 give 40000 / 5200 = 7. Petrol 4000 and gas 4400 give
		/// -10. Existing parameters are found by key and updated, and missing ones are added.
		/// </summary>
		public void PrepareDeviationTable()
		{
			var stopwatch = new Stopwatch();
			stopwatch.Start();
			
			for (var i = 0; i < this.AdaptPetrolMapModel.Count; i++)
			{
				try
				{
					var pValue = this.AdaptPetrolMapModel[i].Value;
					var gValue = this.AdaptGasMapModel[i].Value;
					long deviaion = 0;
					var cellValue = AdaptCellValue.None;

					if (pValue != 0 && gValue != 0)
					{
						deviaion = (pValue - gValue) * 100 / pValue;
						cellValue = AdaptCellValue.DeviationType;
					}
					else if (pValue != 0 && gValue == 0)
					{
						cellValue = AdaptCellValue.PetrolType;
					}
					else if (pValue == 0 && gValue != 0)
					{
						cellValue = AdaptCellValue.GasType;
					}

					var parameter = this.DeviatonMapModel
						.FirstOrDefault(x => x.Key == string.Format("adapt_deviation_map{0}", i + 42));

					if (parameter == null)
					{
						parameter = new EcuParameter
						{
							Value = deviaion,
							Parentid = (int)EcuCommand.Read_Deviation_Map,
							Key = string.Format("adapt_deviation_map{0}", i + 42),
							Divider = 1M,
							AdditionalData = cellValue
						};
						this.DeviatonMapModel.Add(parameter);
					}
					else
					{
						parameter.Value = deviaion;
						parameter.AdditionalData = cellValue;
					}

					// The inner try keeps the value update even when building the tooltip fails.
					// Such failures come from a header index or from the correction cell lookup.
					try
					{
						var row_id = i / 16;
						var rpm_id = i % 16;

						var attach = new Dictionary<string, double>
						{
							{ "BAR", (double) this.AdaptRowHeaders[row_id].Value },
							{ "RPM", this.AdaptColumnHeaders[rpm_id].Value },
							{ "P", pValue },
							{ "G", gValue },
							{ "P-G_percentage", deviaion },
							{ "P-G_time", Math.Round((pValue - gValue) / 1000d, 2) },
							{ "correction", this.CorrectionMap[row_id].Cells[rpm_id].Value }
						};

						this.DeviationAdaptMap[row_id].Cells[rpm_id].AdditionalData = attach;
					}
					catch (Exception)
					{
					}

				}
				catch
				{
					continue;
				}
			}

			stopwatch.Stop();
			var ts = stopwatch.Elapsed;
		}

		/// <summary>
		/// Forwards row edits to the base change tracking.
		/// </summary>
		internal void OnAdaptMapRowChanged(string title, string value = null, string oldvalue = null, string group = null)
		{
			this.OnParameterChanged(title, value, oldvalue, group, true, true);
		}

		protected override void ParametersCancelled()
		{
			this.Invalidate();
		}

		/// <summary>
		/// When any header is dirty, its whole list is written and the dirty flags are cleared.
		/// Correction rows are written only when no header was written and the version is 5 or
		/// more. Only dirty rows are sent, each by its 1-based row number. Otherwise the correction
		/// rows are cleaned. The filled-cell count and the icon are refreshed in both cases.
		/// </summary>
		public override void ParametersWrite()
		{
			var anyChecked = false;

			if (this.AdaptColumnHeaders.Any(x => x.IsDirty))
			{
				anyChecked = true;

				this.EcuControlService.SetParameters(
					(byte)EcuCommand.Write_Column_Header,
					this.AdaptColumnHeaderModel);

				this.AdaptColumnHeaders.ForEach(x => x.IsDirty = false);
			}

			if (this.AdaptRowHeaders.Any(x => x.IsDirty))
			{
				anyChecked = true;

				this.EcuControlService.SetParameters(
					(byte)EcuCommand.Write_Row_Header,
					this.AdaptRowHeaderModel);

				this.AdaptRowHeaders.ForEach(x => x.IsDirty = false);
			}

			if (!anyChecked && this.EcuControlService.Connection.FunctionVersion >= 5)
			{
				for (var i = 0; i < this.CorrectionMap.Count; i++)
				{
					var correctionRow = this.CorrectionMap[i];

					if (correctionRow.Cells.Any(x => x.IsDirty))
					{
						this.EcuControlService.SetParameters(
							(byte)EcuCommand.Write_Correction_Table,
							correctionRow.Model.ToList(),
							new[] { (byte)(i + 1) });
					}
				}
			}
			else
			{
				foreach (var item in this.CorrectionMap)
				{
					item.Clean();
				}
			}

			var value = this.CorrectionMapModel
					.Where(x => (x.Value & 127) != 51).Count();

			AppView.Instance.CorrectionsCellsFilled = value;

			this.ColorAdaptationIcon();
		}

		/// <summary>
		/// Zeroes every correction row locally, with no confirmation and no busy or version check.
		/// </summary>
		public void SetToZeroCorrTable()
		{
			for (var i = 0; i < this.CorrectionMap.Count; i++)
			{
				var correctionRow = this.CorrectionMap[i];
				correctionRow.SetZero();
			}
		}

		/// <summary>
		/// IsBusy is set before the dialog, so a second call made while the dialog is open returns
		/// false at once. Zeroing happens only locally.
		/// </summary>
		public async Task<bool> SetToZeroCorrectionTable()
		{
			if ((this.IsBusy) || this.EcuControlService.GetFunctionVersion() < 5)
				return false;

			var result = false;

			try
			{
				this.IsBusy = true;

				var message = await this.NotificationService
						.ShowAskMessage(Strings.AskToSetZero, Strings.AdapationTtile, MessageDialogStyle.AffirmativeAndNegative);

				if (message == MessageDialogResult.Affirmative)
				{
					for (var i = 0; i < this.CorrectionMap.Count; i++)
					{
						var correctionRow = this.CorrectionMap[i];
						correctionRow.SetZero();
					}
				}
			}
			catch
			{
				result = false;
			}
			finally
			{
				this.IsBusy = false;
			}
			return result;
		}

		/// <summary>
		/// When confirmed and connected, the ECU table is reset and OnInitialize then reloads
		/// everything, because _initialized was cleared. Offline, every cell is set to 51, saved to
		/// the profile and redrawn. The method returns true only when the user confirmed and
		/// nothing threw.
		/// </summary>
		public async Task<bool> ResetCorrectionTable()
		{
			if ((this.IsBusy) || this.EcuControlService.GetFunctionVersion() < 5)
				return false;

			var result = false;

			try
			{
				var message = await this.NotificationService
						.ShowAskMessage(Strings.AskclearPoints, Strings.AdapationTtile, MessageDialogStyle.AffirmativeAndNegative);

				this.IsBusy = true;

				if (message == MessageDialogResult.Affirmative)
				{
					this._initialized = false;

					if (this.EcuControlService.CanQuery)
					{
						this.EcuControlService.ResetByCommand((byte)EcuCommand.Reset_Correction_Table, 0);
						this.OnInitialize();
					}
					else
					{
						for (var i = 0; i < this.CorrectionMapModel.Count; i++)
						{
							this.CorrectionMapModel[i].Value = 51;
						}
						this.SetProfileParameters();
						this.Invalidate();
					}

					result = true;
				}
			}
			catch
			{
				result = false;
			}
			finally
			{
				this.IsBusy = false;
			}

			return result;
		}

		/// <summary>
		/// The command is sent to the ECU when connected. The petrol or gas reset commands also
		/// zero the local values and update the profile. The deviation table is recomputed and the
		/// grids are redrawn for any confirmed command.
		/// </summary>
		public async Task ClearTimeTable(byte command)
		{
			if (this.IsBusy || this.EcuControlService.GetFunctionVersion() < 5)
				return;

			try
			{
				var message = await this.NotificationService
						.ShowAskMessage(Strings.AskclearPoints, Strings.AdapationTtile, MessageDialogStyle.AffirmativeAndNegative);

				this.IsBusy = true;

				if (message == MessageDialogResult.Affirmative)
				{
					if (this.EcuControlService.CanQuery)
						this.EcuControlService.ResetByCommand(command, 0);

					if (command == (byte)EcuCommand.Reset_Collected_Petrol_Points)
					{
						for (var i = 0; i < this.CorrectionMapModel.Count; i++)
						{
							this.AdaptPetrolMapModel[i].Value = 0;
						}

						DriverProfileService.UpdateProfileParameters(this.AdaptPetrolMapModel);
					}
					else if (command == (byte)EcuCommand.Reset_Collected_Gas_Points)
					{
						for (var i = 0; i < this.CorrectionMapModel.Count; i++)
						{
							this.AdaptGasMapModel[i].Value = 0;
						}

						DriverProfileService.UpdateProfileParameters(this.AdaptGasMapModel);
					}

					this.PrepareDeviationTable();

					this.Invalidate();
				}
			}
			catch (Exception error)
			{
				this.LogService.WriteErrorLog(error);
			}
			finally
			{
				this.IsBusy = false;
			}
		}

		#region COMMANDS

		private bool RecalculateColumnHeadersComandCanExecute(object arg)
		{
			return false;
		}

		private void RecalculateColumnHeadersComandExecute(object obj)
		{
		}

		private bool RecalculateRowHeadersCommandCanExecute(object arg)
		{
			return false;
		}

		private async void RecalculateRowHeadersCommandExecute(object obj)
		{
		}

		/// <summary>
		/// A table refresh is allowed only while connected and not busy.
		/// </summary>
		private bool UpdateTablesCommandCanExecute(object arg)
		{
			return !this.IsBusy && this.EcuControlService.CanQuery;
		}

		/// <summary>
		/// Forces a full reload, then notifies the grid collection properties so that bound views
		/// rebind.
		/// </summary>
		private void UpdateTablesCommandExecute(object obj)
		{
			this._initialized = false;
			this.OnInitialize();

			this.OnPropertyChanged(() => this.PetrolAdaptMap);
			this.OnPropertyChanged(() => this.GasAdaptMap);
			this.OnPropertyChanged(() => this.DeviationAdaptMap);
		}

		private bool SetAdaptationCommandCanExecute(object arg)
		{
			return this.EcuControlService.CanQuery;
		}

		/// <summary>
		/// Toggles adaptation: a Stopped progress sends Start, and any other progress sends
		/// Stopped. Exceptions are swallowed, and the notifications are raised only when the call
		/// succeeds.
		/// </summary>
		private void SetAdaptationCommandExecute(object obj)
		{
			try
			{
				if (this.AdaptationProgressId == (long)MMAdaptivityProgress.Stopped)
				{
					this.EcuControlService.SetAdaptationProgress(
						(byte)EcuCommand.Write_Adaptation_Settings,
						this.MMSettingsModel,
						new[] { (byte)MMAdaptationEnableOption.Start, (byte)MMAdaptivityProgress.Start });
				}
				else
				{
					this.EcuControlService.SetAdaptationProgress(
						(byte)EcuCommand.Write_Adaptation_Settings,
						this.MMSettingsModel,
						new[] { (byte)MMAdaptationEnableOption.Start, (byte)MMAdaptivityProgress.Stopped });
				}

				this.OnPropertyChanged(() => this.AdaptationProgressId);
				this.OnPropertyChanged(() => this.IsStoppedAdaptation);
				this.OnPropertyChanged(() => this.IsCorrectionTableLocked);
			}
			catch (Exception)
			{
			}
		}
		#endregion
	}
}
