/*
 * Shows the ECU's model-map settings and adaptation status in a WPF settings step, with each value
 * read from the controller presented as a combo box selection and each change written back. The
 * constructor joins the ModelMapSettings and ModelMapStatus parameter lists into Model, picks the
 * first option for every selection, and loads live values through OnInitialize. Each selection
 * setter updates the keyed parameter and sends it with WriteParameterSuccess. If the send fails,
 * the old value is restored on the dispatcher; if it succeeds, the parameter goes to
 * SetProfileParameter. Read-only properties turn status and timer parameters into progress text, a
 * collected-points percentage and time-left strings, and SetAdaptationCommand starts or stops
 * adaptation.
 */
using Aura.Comm.Models.ECU;
using Aura.Core;
using Aura.Core.Common;
using Aura.Core.Common.Interfaces;
using Aura.Core.Extensions;
using Aura.Core.Models;
using Aura.Installation.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using Aura.Core.MVVM;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Aura.Installation.ViewModels.Settings
{
    /// <summary>
    /// Step view model whose state lives in the base Model list, read and written through the
    /// string indexer. The private fields below only cache the option object currently shown for
    /// each parameter.
    /// </summary>
    public class ModelMapSettingsViewModel : StepViewModel
    {
        #region Private
        /// <summary>
        /// Cached selections, one per combo box. The constructor sets each to the first entry of
        /// its option list. Getters overwrite them from the ECU value where one is loaded, and
        /// setters overwrite them before writing. The failure callbacks restore them to the earlier
        /// option.
        /// </summary>
        private MMStabilityTimes _stabilityTimeModel;
        private MMMinTemperature _minTempModel;
        private MMCollectDelayTime _collectDelayTimeModel;
        private MMCollectAvgAcc _collectAvgAccModel;
        private MMRPM _minRpmModel;
        private MMRPM _maxRpmModel;
        private MMAdaptivityMethod _adaptivityMethodModel;
        private MMAdaptivityTolerance _adaptivityToleranceModel;
        private MMAdaptivityMaxCorrection _adaptivityMaxCorrModel;
        private MMPointsCollectionTime _petrolPointsCollectTimeModel;
        private MMPointsCollectionTime _gasPointsCollectTimeModel;
        private MMGasMapAndAdaptivityTime _gasMapAndAdaptationTimeModel;
        private MMPetrolMapCollectTime _petrolMapCollectTimeModel;
        private MMAdaptationTime _adaptationTimeModel;
        private MMPetrolMapAutoLock _petrolMapAutoLock;
        private MMAdaptationType _adaptationTypeModel;

        #endregion

        #region Public
        /// <summary>
        /// Raw petrol-point entries read by CollectedPoints. Only the low three bits of each entry
        /// are examined. A null or empty list reports 0% while petrol points are being collected.
        /// </summary>
        public List<long> CollectedPetrolPoints;

        /// <summary>
        /// Option lists exposed as IEnumerable are assigned once in the constructor and never grow.
        /// The List-typed ones below are settable and can gain an extra "Other" entry when the ECU
        /// reports a value not in the list.
        /// </summary>
        public IEnumerable<MMStabilityTimes> MMStabilityTimes { get; }
        public IEnumerable<MMMinTemperature> MMMinTemperature { get; }
        public IEnumerable<MMCollectDelayTime> MMCollectDelayTime { get; }
        /// <summary>
        /// Kept as a List so that the CollectAvgAcc getter can append an "Other" entry for an
        /// unknown ECU value.
        /// </summary>
        public List<MMCollectAvgAcc> MMCollectAvgAcc { get; set; }
        /// <summary>
        /// Min and max RPM share one source list, filtered by EnabledOnMin and EnabledOnMax. The
        /// Where filter is lazy, so it runs again every time the list is enumerated, including on
        /// each getter lookup.
        /// </summary>
        public IEnumerable<MMRPM> MMMinRPM { get; }
        public IEnumerable<MMRPM> MMMaxRPM { get; }
        public List<MMAdaptivityMethod> MMAdaptivityMethod { get; set; }
        public List<MMAdaptivityTolerance> MMAdaptivityTolerance { get; set; }
        public List<MMAdaptivityMaxCorrection> MMAdaptivityMaxCorrection { get; set; }
        public IEnumerable<MMPointsCollectionTime> MMPointsCollectionTimes { get; }
        public IEnumerable<MMGasMapAndAdaptivityTime> MMGasMapAndAdaptivityTime { get; }
        public IEnumerable<MMPetrolMapCollectTime> MMPetrolMapCollectTime { get; }
        public IEnumerable<MMAdaptationTime> MMAdaptationTime { get; }
        public List<MMPetrolMapAutoLock> MMPetrolMapAutoLock { get; set; }
        public List<MMAdaptationType> MMAdaptationType { get; set; }

        /// <summary>
        /// Declared with an auto-property but never read or assigned in this class; all parameter
        /// access goes through Model and the indexer.
        /// </summary>
        public IList<IEcuParameter> SettingsModel { get; set; }

        #endregion

        public ModelMapSettingsViewModel()
        {
            // The settings parameters come first, then the status parameters are appended. The
            // combined list lets the indexer find keys from both commands, and lets OnInitialize
            // fill both from the ECU into the same objects.
            Model = EcuParameterService.GetCommandParameters(EcuCommand.ModelMapSettings).ToList();
            Model = Model.Concat(EcuParameterService.GetCommandParameters(EcuCommand.ModelMapStatus)).ToList();

            //Combo box values initializations
            MMStabilityTimes = Aura.Core.Models.ParameterTypeService.MMStabilityTimes;
            // Each selection starts at the first option. Getters that treat an ECU value of 0 as
            // "not loaded" fall back to this cached default until real data arrives.
            _stabilityTimeModel = MMStabilityTimes.FirstOrDefault();

            MMMinTemperature = Aura.Core.Models.ParameterTypeService.MMMinTemperature;
            _minTempModel = MMMinTemperature.FirstOrDefault();

            MMCollectDelayTime = Aura.Core.Models.ParameterTypeService.MMCollectDelayTime;
            _collectDelayTimeModel = MMCollectDelayTime.FirstOrDefault();

            MMCollectAvgAcc = Aura.Core.Models.ParameterTypeService.MMCollectAvgAcc.ToList();
            _collectAvgAccModel = MMCollectAvgAcc.FirstOrDefault();

            MMMinRPM = Aura.Core.Models.ParameterTypeService.MMRPM.Where(x => x.EnabledOnMin);
            _minRpmModel = MMMinRPM.FirstOrDefault();

            MMMaxRPM = Aura.Core.Models.ParameterTypeService.MMRPM.Where(x => x.EnabledOnMax);
            _maxRpmModel = MMMaxRPM.FirstOrDefault();

            MMAdaptivityMethod = Aura.Core.Models.ParameterTypeService.MMAdaptivityMethod.ToList();
            _adaptivityMethodModel = MMAdaptivityMethod.FirstOrDefault();

            MMAdaptivityTolerance = Aura.Core.Models.ParameterTypeService.MMAdaptivityTolerance.ToList();
            _adaptivityToleranceModel = MMAdaptivityTolerance.FirstOrDefault();

            MMAdaptivityMaxCorrection = Aura.Core.Models.ParameterTypeService.MMAdaptivityMaxCorrection.ToList();
            _adaptivityMaxCorrModel = MMAdaptivityMaxCorrection.FirstOrDefault();

            MMPointsCollectionTimes = Aura.Core.Models.ParameterTypeService.MMPointsCollectionTime;
            _petrolPointsCollectTimeModel = MMPointsCollectionTimes.FirstOrDefault();
            // Petrol and gas point collection times share one option list and both start at its
            // first entry. Their getters return this cache rather than looking up the ECU value.
            _gasPointsCollectTimeModel = MMPointsCollectionTimes.FirstOrDefault();

            MMGasMapAndAdaptivityTime = Aura.Core.Models.ParameterTypeService.MMGasMapAndAdaptivityTime;
            _gasMapAndAdaptationTimeModel = MMGasMapAndAdaptivityTime.FirstOrDefault();

            MMPetrolMapCollectTime = Aura.Core.Models.ParameterTypeService.MMPetrolMapCollectTime;
            _petrolMapCollectTimeModel = MMPetrolMapCollectTime.FirstOrDefault();

            MMAdaptationTime = Aura.Core.Models.ParameterTypeService.MMAdaptationTime;
            _adaptationTimeModel = MMAdaptationTime.FirstOrDefault();

            MMPetrolMapAutoLock = Aura.Core.Models.ParameterTypeService.MMPetrolMapAutoLock.ToList();
            _petrolMapAutoLock = MMPetrolMapAutoLock.FirstOrDefault();

            MMAdaptationType = Aura.Core.Models.ParameterTypeService.MMAdaptationType.ToList();
            _adaptationTypeModel = MMAdaptationType.FirstOrDefault();

            // The command is created before OnInitialize runs, so it already exists when the final
            // all-properties notification reaches the view.
            SetAdaptationCommand = new AsyncCommand(SetAdaptationCommandExecute, SetAdaptationCommandCanExecute);

            // Called directly so that a newly built step shows live ECU values when a connection
            // exists. With no connection, the first-option defaults set above are shown.
            OnInitialize();
        }

        /// <summary>
        /// Loads both parameter groups from the ECU into Model, then tells the view to refresh
        /// everything. It is called from the constructor and again after a successful
        /// AdaptivityMethod change.
        /// </summary>
        protected override void OnInitialize()
        {
            try
            {
                // IsBusy is set for the whole read and cleared in finally, even when the read
                // throws. SetTime refuses to run while it is set.
                IsBusy = true;
                if (EcuControlService.CanQuery)
                {
                    // Settings are read before status. Both calls fill the same Model list built
                    // in the constructor.
                    GetParameters((byte)EcuCommand.ModelMapSettings, Model);
                    GetParameters((byte)EcuCommand.ModelMapStatus, Model);
                    // An empty property name raises PropertyChanged for every bound property, so
                    // all selections and status texts are re-read from the freshly loaded Model.
                    OnPropertyChanged(string.Empty);//Update statusus after parameters will be initialized
                }
            }
            catch (Exception ex)
            {
                // Read errors are only logged. The view keeps whatever values Model held before
                // the failed read.
                LogService.WriteErrorLog(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        protected override void OnDisconnected()
        {
            base.OnDisconnected();
        }

        protected override void OnDiagnosticElapsed()
        {
            //Not used
        }

        /// <summary>
        /// Sends a parameter write to the ECU and reports whether the caller should keep the new
        /// value. When EcuControlService.CanQuery is false, it returns true without sending
        /// anything, so setters behave as if the write succeeded and go on to SetProfileParameter.
        /// </summary>
        public bool WriteParameterSuccess(byte command, IEcuParameter parameter = null, bool useModelParameters = true, params byte[] payload)
        {
            if (EcuControlService.CanQuery)
            {
                try
                {
                    // Non-model path, used by the time setters: a raw payload is sent with an
                    // empty parameter list, then status is read back.
                    if (!useModelParameters)
                    {
                        List<byte> pay = new List<byte>();
                        if (payload != null)
                        {
                            // The payload bytes come first, followed by the parameter value as one
                            // byte. For example, PetrolPointsCollectTime sends the Petrol type
                            // byte and then its time value. The cast keeps only the low 8 bits of
                            // the value.
                            pay.AddRange(payload);
                            pay.Add((byte)parameter?.Value);
                        }
                        // If payload is null, pay stays empty and the parameter value is not added
                        // either. A params call with no extra arguments passes an empty array, not
                        // null.
                        EcuControlService.SetParameters(command, new List<IEcuParameter>(), pay.ToArray());
                        // Re-reads ModelMapStatus so that Model reflects what the ECU accepted
                        // after the raw write.
                        GetParameters((byte)EcuCommand.ModelMapStatus, Model);//Refresh parameters
                        return true;
                    }
                    // Model path: the entire combined Model list is sent under the given command.
                    // Every setter that changes one settings value therefore resends all
                    // parameters in Model.
                    EcuControlService.SetParameters(command, Model);
                    return true;
                }
                catch (EcuResponseValidationException ex)
                {
                    MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Progress text for the petrol-point collection phase; empty in every other phase. It
        /// counts entries whose low three bits are at least petrol_map_auto_lock_counter and
        /// divides by 256. For example, 64 qualifying entries give 64 * 100 / 256.0 = 25.00%.
        /// </summary>
        public string CollectedPoints
        {
            get
            {
                if (AdaptationProgressStatus == (long)ModelMapStatus.CollectingPetrolPoints)
                {
                    if (CollectedPetrolPoints != null && CollectedPetrolPoints.Count > 0)
                    {
                        int counter = 0;
                        // The threshold is read from Model on each call, so changing the auto-lock
                        // counter changes the percentage without any other refresh.
                        long filterValue = Model.FirstOrDefault(x => x.Key == "petrol_map_auto_lock_counter").Value;

                        foreach (var collected in CollectedPetrolPoints)
                        {
                            // Masks to the low three bits, so each count is 0 to 7. For example,
                            // 0x1D & 0x7 is 5, which passes a threshold of 5 but not 6.
                            var count = collected & 0x7;
                            if (count >= filterValue)
                            {
                                counter++;
                            }
                        }
                        if (counter > 0)
                        {
                            // 256.0 forces floating-point division so the two-decimal format keeps
                            // fractions. Integer division would drop them.
                            return $"{Strings.CollectedPoints}: {string.Format("{0:0.00}", counter * 100 / 256.0)}%";
                        }
                    }
                    // Shown when the list is null or empty, or when no entry reaches the
                    // threshold.
                    return $"{Strings.CollectedPoints}: {0}%";
                }
                return string.Empty;
            }
        }


        /// <summary>
        /// Time remaining for the current phase. Only the petrol-map averaging and gas-point
        /// collection phases have a countdown; every other status gives an empty string.
        /// </summary>
        public string TimeLeft
        {
            get
            {
                switch (AdaptationProgressStatus)
                {
                    case (long)ModelMapStatus.AveragingPetrolMap:
                        return $"{Strings.TimeLeft}: {CalculateAveragingMapTimeLeft()}";
                    case (long)ModelMapStatus.CollectingGasPoints:
                        return $"{Strings.TimeLeft}: {CalculateAutoAdaptationProgressTimeLeft()}";
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// False only for WaitingCommand. Because AdaptationProgressStatus reports WaitingCommand
        /// whenever the ECU cannot be queried, a disconnected ECU also reads as not started.
        /// </summary>
        public bool IsStarted
        {
            get
            {
                if (AdaptationProgressStatus == (long)ModelMapStatus.WaitingCommand)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Maps each known status to its label. An unknown status value also shows the stopped
        /// label.
        /// </summary>
        public string AdaptationProgressText
        {
            get
            {
                switch (AdaptationProgressStatus)
                {
                    case (long)ModelMapStatus.WaitingCommand:
                        return Strings.AdaptProgressStopped;
                    case (long)ModelMapStatus.CollectingPetrolPoints:
                        return Strings.AdaptProgressCollectingMap;
                    case (long)ModelMapStatus.AveragingPetrolMap:
                        return Strings.AdaptProgressAveragingMap;
                    case (long)ModelMapStatus.CollectingGasPoints:
                        return Strings.AdaptProgressInProgress;
                }
                return Strings.AdaptProgressStopped;
            }
        }

        /// <summary>
        /// Seconds left equal map_collect_petrol_time minus time_on_petrol, split into whole hours
        /// and leftover minutes; seconds are dropped. For example, 5000 s gives 1h and (5000 -
        /// 3600) / 60 = 23, so "1h 23min".
        /// </summary>
        private string CalculateAveragingMapTimeLeft()
        {
            try
            {
                if (this["map_collect_petrol_time"].Value > this["time_on_petrol"].Value)
                {
                    long sec = this["map_collect_petrol_time"].Value - this["time_on_petrol"].Value;
                    long hour = sec / 60 / 60;
                    long minut = ((sec - hour * 3600) / 60);
                    return $"{hour}h {minut}min";
                }
                else
                {
                    return $"{0}h {0}min";
                }
            }
            catch
            {
                return $"{0}h {0}min";
            }
        }

        /// <summary>
        /// Same calculation as the petrol averaging countdown, using map_collect_gas_time and
        /// time_on_gas. For example, 7320 s remaining gives "2h 2min".
        /// </summary>
        private string CalculateAutoAdaptationProgressTimeLeft()
        {
            try
            {
                if (this["map_collect_gas_time"].Value > this["time_on_gas"].Value)
                {
                    long sec = this["map_collect_gas_time"].Value - this["time_on_gas"].Value;
                    long hour = sec / 60 / 60;
                    long minut = ((sec - hour * 3600) / 60);
                    return $"{hour}h {minut}min";
                }
                else
                {
                    return $"{0}h {0}min";
                }
            }
            catch
            {
                return $"{0}h {0}min";
            }
        }

        /// <summary>
        /// Reads adaptation_progress_status from Model. When the ECU cannot be queried, it reports
        /// WaitingCommand instead, so stale values are not shown as a running phase.
        /// </summary>
        public long AdaptationProgressStatus
        {
            get
            {
                if (!EcuControlService.CanQuery)
                {
                    return (long)ModelMapStatus.WaitingCommand;
                }
                return this["adaptation_progress_status"].Value;
            }
            // The setter only changes the in-memory parameter and does not write to the ECU. It
            // notifies the four texts that depend on the status; IsStarted is not among them.
            set { this["adaptation_progress_status"].Value = value; OnPropertyChanged(() => AdaptationProgressStatus); OnPropertyChanged(() => AdaptationProgressText); OnPropertyChanged(() => CollectedPoints); OnPropertyChanged(() => TimeLeft); }
        }

        /// <summary>
        /// Folds whole days into the hour count so that spans over a day stay readable. For
        /// example, 1 day 3 h 5 min gives "27h 05min". Seconds are not shown.
        /// </summary>
        private string FormatTimeLeft(TimeSpan span)
        {
            int hour = span.Days * 24 + span.Hours;
            return $"{hour:00}h {span.Minutes:00}min";
        }

        /// <summary>
        /// Resets one timer selection to the first entry of its option list. Ids 3 and 4 are petrol
        /// and gas points, 5 is the petrol map and 6 is the gas map and adaptation time; other ids
        /// do nothing.
        /// </summary>
        public void SetTime(int timeId)
        {
            // Skipped while another operation holds IsBusy, or when the ECU function version is
            // below 5.
            if (!IsBusy && EcuControlService.GetFunctionVersion() >= 5)
            {
                try
                {
                    // Each assignment goes through its property setter, so a reset that changes
                    // the value writes to the ECU and may roll back like a user change.
                    IsBusy = true;
                    switch (timeId)
                    {
                        case 3:
                            PetrolPointsCollectTime = MMPointsCollectionTimes.FirstOrDefault();
                            break;
                        case 4:
                            GasPointsCollectTime = MMPointsCollectionTimes.FirstOrDefault();
                            break;
                        case 5:
                            PetrolMapCollectTime = MMPetrolMapCollectTime.FirstOrDefault();
                            break;
                        case 6:
                            GasMapAndAdaptationTime = MMGasMapAndAdaptivityTime.FirstOrDefault();
                            break;
                    }
                }
                catch (Exception ex)
                {
                    LogService.WriteErrorLog(ex);
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }

        /// <summary>
        /// Goes through the AdaptivityMethod getter, which may append an "Other" entry for an
        /// unknown method value before the Id is returned.
        /// </summary>
        public long SelectedMethodId
        {
            get
            {
                return AdaptivityMethod.Id;
            }
        }


        /// <summary>
        /// Filled as a side effect of the CanResetPetrolMapCollectTime getter. It stays null until
        /// that getter has run and returned true.
        /// </summary>
        public string PetrolMapCollectTimeSpan { get; set; }

        /// <summary>
        /// True when map_collect_petrol_time exceeds time_on_petrol by more than 1; when true, it
        /// also formats the remaining time into PetrolMapCollectTimeSpan. Reading this property
        /// therefore changes another bound property.
        /// </summary>
        public bool CanResetPetrolMapCollectTime
        {
            get
            {
                long adaptTime = this["time_on_petrol"].Value;
                long collectTime = this["map_collect_petrol_time"].Value;
                if ((collectTime - 1) <= adaptTime)
                {
                    return false;
                }
                TimeSpan ts;

                // With positive elapsed time, both values are taken as seconds. Otherwise
                // collectTime is taken as hours: collectTime 2 and adaptTime 0 give 7200 s, shown
                // as "02h 00min".
                if (adaptTime > 0)
                {
                    ts = TimeSpan.FromSeconds(collectTime - adaptTime);
                }
                else
                {
                    ts = TimeSpan.FromSeconds(collectTime * 3600 - adaptTime);
                }

                // The span is set and announced from inside a getter, so the label refreshes
                // whenever the view re-reads this flag.
                PetrolMapCollectTimeSpan = FormatTimeLeft(ts);
                OnPropertyChanged(() => PetrolMapCollectTimeSpan);
                return true;
            }
        }

        public string GasMapAndAdaptationTimeSpan { get; set; }
        /// <summary>
        /// Same rule and time-unit handling as the petrol-map flag, using map_collect_gas_time and
        /// time_on_gas. The result goes into GasMapAndAdaptationTimeSpan.
        /// </summary>
        public bool CanResetGasMapAndAdaptationTime
        {
            get
            {
                long adaptTime = this["time_on_gas"].Value;
                long collectTime = this["map_collect_gas_time"].Value;
                if ((collectTime - 1) <= adaptTime)
                {
                    return false;
                }

                TimeSpan ts;

                if (adaptTime > 0)
                {
                    ts = TimeSpan.FromSeconds(collectTime - adaptTime);
                }
                else
                {
                    ts = TimeSpan.FromSeconds(collectTime * 3600 - adaptTime);
                }

                // A target of 950000 or more is shown as the translated "label.ualways" text
                // instead of a time span.
                GasMapAndAdaptationTimeSpan = collectTime < 950000 ? FormatTimeLeft(ts) : TranslationResource.GetValue("label.ualways");
                OnPropertyChanged(() => GasMapAndAdaptationTimeSpan);
                return true;
            }
        }

        public string GasPointsCollectTimeSpan { get; set; }
        /// <summary>
        /// Same rule applied to collect_time_on_gas against time_on_gas. For example, collectTime 3
        /// and adaptTime 0 give 10800 s, shown as "03h 00min".
        /// </summary>
        public bool CanResetGasPointsCollectTime
        {
            get
            {
                long adaptTime = this["time_on_gas"].Value;
                long collectTime = this["collect_time_on_gas"].Value;
                if ((collectTime - 1) <= adaptTime)
                {
                    return false;
                }
                TimeSpan ts;
                if (adaptTime > 0)
                {
                    ts = TimeSpan.FromSeconds(collectTime - adaptTime);
                }
                else
                {
                    ts = TimeSpan.FromSeconds(collectTime * 3600 - adaptTime);
                }

                GasPointsCollectTimeSpan = FormatTimeLeft(ts);
                OnPropertyChanged(() => GasPointsCollectTimeSpan);
                return true;
            }
        }

        public string PetrolPointsCollectTimeSpan { get; set; }
        /// <summary>
        /// Same rule applied to collect_time_on_petrol against time_on_petrol. It returns false as
        /// soon as collectTime is at most adaptTime + 1.
        /// </summary>
        public bool CanResetPetrolCollectionTime
        {
            get
            {
                long adaptTime = this["time_on_petrol"].Value;
                long collectTime = this["collect_time_on_petrol"].Value;
                if ((collectTime - 1) <= adaptTime)
                {
                    return false;
                }
                TimeSpan ts;

                if (adaptTime > 0)
                {
                    ts = TimeSpan.FromSeconds(collectTime - adaptTime);
                }
                else
                {
                    ts = TimeSpan.FromSeconds(collectTime * 3600 - adaptTime);
                }

                PetrolPointsCollectTimeSpan = FormatTimeLeft(ts);
                OnPropertyChanged(() => PetrolPointsCollectTimeSpan);
                return true;
            }
        }

        /// <summary>
        /// The getter finds the option whose Value matches stability_time. A value of 0 is taken to
        /// mean nothing has been read from the ECU yet, and the cached default is returned. The
        /// lookup can give null when the ECU value matches no option.
        /// </summary>
        public MMStabilityTimes StabilityTime
        {
            get
            {
                if (this["stability_time"].Value == 0)//DataNotLoadedFromEcu
                {
                    return _stabilityTimeModel;
                }
                _stabilityTimeModel = MMStabilityTimes.FirstOrDefault(x => x.Value == this["stability_time"].Value);
                return _stabilityTimeModel;
            }
            set
            {
                // Writes only when the value really changes. The notification at the end of the
                // setter is raised in either case, which makes the bound control re-read the
                // current value.
                if (this["stability_time"].Value != value.Value)
                {
                    _stabilityTimeModel = value;
                    // The rollback target is found by looking up the value still in Model before
                    // it is overwritten on the next line; after that line the old value is gone.
                    var oldValue = MMStabilityTimes.FirstOrDefault(x => x.Value == this["stability_time"].Value);
                    this["stability_time"].Value = value.Value;

                    if (!WriteParameterSuccess((byte)EcuCommand.ModelMapSettings))
                    {
                        // The rollback runs on the dispatcher at ContextIdle priority, after the
                        // current binding update has finished. Until then, Model keeps the value
                        // that was rejected.
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
                       {
                           _stabilityTimeModel = oldValue;
                           this["stability_time"].Value = (long)oldValue.Value;
                           OnPropertyChanged("StabilityTime");
                       }));
                        // Returning here skips SetProfileParameter, so a rejected value is never
                        // passed on.
                        return;
                    }
                    SetProfileParameter(this["stability_time"]);
                }

                OnPropertyChanged(() => StabilityTime);
            }
        }

        /// <summary>
        /// Same pattern as StabilityTime, using min_red_temp with 0 meaning not loaded. Unlike
        /// StabilityTime, the change notification is raised only after a successful change.
        /// </summary>
        public MMMinTemperature MinTemp
        {
            get
            {
                if (this["min_red_temp"].Value == 0)//DataNotLoadedFromEcu
                {
                    return _minTempModel;
                }
                _minTempModel = MMMinTemperature.FirstOrDefault(x => x.Value == this["min_red_temp"].Value);
                return _minTempModel;
            }
            set
            {
                if (this["min_red_temp"].Value != value.Value)
                {
                    _minTempModel = value;
                    var oldValue = MMMinTemperature.FirstOrDefault(x => x.Value == this["min_red_temp"].Value);
                    this["min_red_temp"].Value = value.Value;

                    if (!WriteParameterSuccess((byte)EcuCommand.ModelMapSettings))
                    {
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
                        {
                            _minTempModel = oldValue;
                            this["min_red_temp"].Value = (long)oldValue.Value;
                            OnPropertyChanged("MinTemp");
                        }));
                        return;
                    }
                    SetProfileParameter(this["min_red_temp"]);
                    OnPropertyChanged(() => MinTemp);
                }
            }
        }

        /// <summary>
        /// Same pattern for collect_delay_time: 0 returns the cached default, a failed write is
        /// rolled back on the dispatcher, and success passes the parameter to SetProfileParameter.
        /// </summary>
        public MMCollectDelayTime CollectDelayTime
        {
            get
            {
                if (this["collect_delay_time"].Value == 0)//DataNotLoadedFromEcu
                {
                    return _collectDelayTimeModel;
                }
                _collectDelayTimeModel = MMCollectDelayTime.FirstOrDefault(x => x.Value == this["collect_delay_time"].Value);
                return _collectDelayTimeModel;
            }
            set
            {
                if (this["collect_delay_time"].Value != value.Value)
                {
                    _collectDelayTimeModel = value;
                    var oldValue = MMCollectDelayTime.FirstOrDefault(x => x.Value == this["collect_delay_time"].Value);
                    this["collect_delay_time"].Value = value.Value;

                    if (!WriteParameterSuccess((byte)EcuCommand.ModelMapSettings))
                    {
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
                        {
                            _collectDelayTimeModel = oldValue;
                            this["collect_delay_time"].Value = (long)oldValue.Value;
                            OnPropertyChanged("CollectDelayTime");
                        }));
                        return;
                    }
                    SetProfileParameter(this["collect_delay_time"]);
                    OnPropertyChanged(() => CollectDelayTime);
                }
            }
        }

        /// <summary>
        /// No "not loaded" check here. An ECU value missing from the options is wrapped in a new
        /// "Other" option whose Id and Value equal the raw value, and that option is added to the
        /// list. The combo box can then show it, and later lookups find it instead of adding it
        /// again.
        /// </summary>
        public MMCollectAvgAcc CollectAvgAcc
        {
            get
            {
                _collectAvgAccModel = MMCollectAvgAcc.FirstOrDefault(x => x.Value == this["collect_avg_acc"].Value);
                if (_collectAvgAccModel == null)
                {
                    _collectAvgAccModel = new MMCollectAvgAcc()
                    {
                        Title = Strings.Other,
                        Id = this["collect_avg_acc"].Value,
                        Value = (int)this["collect_avg_acc"].Value
                    };
                    MMCollectAvgAcc.Add(_collectAvgAccModel);
                }
                return _collectAvgAccModel;
            }
            set
            {
                // Write, rollback and profile steps as in the other settings setters. The rollback
                // target may be an "Other" entry added earlier by the getter.
                if (this["collect_avg_acc"].Value != value.Value)
                {
                    _collectAvgAccModel = value;
                    var oldValue = MMCollectAvgAcc.FirstOrDefault(x => x.Value == this["collect_avg_acc"].Value);
                    this["collect_avg_acc"].Value = value.Value;

                    if (!WriteParameterSuccess((byte)EcuCommand.ModelMapSettings))
                    {
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
                        {
                            _collectAvgAccModel = oldValue;
                            this["collect_avg_acc"].Value = (long)oldValue.Value;
                            OnPropertyChanged("CollectAvgAcc");
                        }));
                        return;
                    }
                    SetProfileParameter(this["collect_avg_acc"]);
                    OnPropertyChanged(() => CollectAvgAcc);
                }
            }
        }

        /// <summary>
        /// Looks the value up in the lazily filtered min-enabled RPM options. A value present in
        /// MMRPM but not enabled for min gives null.
        /// </summary>
        public MMRPM MinRpm
        {
            get
            {
                if (this["min_rpm"].Value == 0)//DataNotLoadedFromEcu
                {
                    return _minRpmModel;
                }
                _minRpmModel = MMMinRPM.FirstOrDefault(x => x.Value == this["min_rpm"].Value);
                return _minRpmModel;
            }
            set
            {
                if (this["min_rpm"].Value != value.Value)
                {
                    _minRpmModel = value;
                    var oldValue = MMMinRPM.FirstOrDefault(x => x.Value == this["min_rpm"].Value);
                    this["min_rpm"].Value = value.Value;
                    if (!WriteParameterSuccess((byte)EcuCommand.ModelMapSettings))
                    {
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
                        {
                            _minRpmModel = oldValue;
                            this["min_rpm"].Value = (long)oldValue.Value;
                            OnPropertyChanged("MinRpm");
                        }));
                        return;
                    }
                    SetProfileParameter(this["min_rpm"]);
                    OnPropertyChanged(() => MinRpm);
                }
            }
        }

        /// <summary>
        /// Same as MinRpm but uses the max-enabled filter and the max_rpm key.
        /// </summary>
        public MMRPM MaxRpm
        {
            get
            {
                if (this["max_rpm"].Value == 0)//DataNotLoadedFromEcu
                {
                    return _maxRpmModel;
                }
                _maxRpmModel = MMMaxRPM.FirstOrDefault(x => x.Value == this["max_rpm"].Value);
                return _maxRpmModel;
            }
            set
            {

                if (this["max_rpm"].Value != value.Value)
                {
                    _maxRpmModel = value;
                    var oldValue = MMMaxRPM.FirstOrDefault(x => x.Value == this["max_rpm"].Value);
                    this["max_rpm"].Value = value.Value;

                    if (!WriteParameterSuccess((byte)EcuCommand.ModelMapSettings))
                    {
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
                        {
                            _maxRpmModel = oldValue;
                            this["max_rpm"].Value = (long)oldValue.Value;
                            OnPropertyChanged("MaxRpm");
                        }));

                        return;
                    }
                    SetProfileParameter(this["max_rpm"]);
                    OnPropertyChanged(() => MaxRpm);
                }
            }
        }

        /// <summary>
        /// Unknown method values become an "Other" option, as in CollectAvgAcc. Changing the method
        /// also triggers a full reload and resets the settings that depend on it.
        /// </summary>
        public MMAdaptivityMethod AdaptivityMethod
        {
            get
            {
                _adaptivityMethodModel = MMAdaptivityMethod.FirstOrDefault(x => x.Value == this["adaptivity_method"].Value);
                if (_adaptivityMethodModel == null)
                {
                    _adaptivityMethodModel = new MMAdaptivityMethod()
                    {
                        Title = Strings.Other,
                        Id = this["adaptivity_method"].Value,
                        Value = (int)this["adaptivity_method"].Value
                    };
                    MMAdaptivityMethod.Add(_adaptivityMethodModel);
                }
                return _adaptivityMethodModel;
            }
            set
            {

                if (this["adaptivity_method"].Value != value.Value)
                {
                    _adaptivityMethodModel = value;
                    var oldValue = MMAdaptivityMethod.FirstOrDefault(x => x.Value == this["adaptivity_method"].Value);
                    this["adaptivity_method"].Value = value.Value;
                    if (!WriteParameterSuccess((byte)EcuCommand.ModelMapSettings))
                    {
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
                        {
                            _adaptivityMethodModel = oldValue;
                            this["adaptivity_method"].Value = (long)oldValue.Value;
                            OnPropertyChanged("AdaptivityMethod");
                        }));
                        return;
                    }
                    SetProfileParameter(this["adaptivity_method"]);
                    OnPropertyChanged(() => AdaptivityMethod);
                    // After a successful write, all parameters are reloaded from the ECU so that
                    // values the controller changed along with the method are shown.
                    OnInitialize();
                    OnPropertyChanged(() => SelectedMethodId);
                    OnPropertyChanged(() => CanResetGasMapAndAdaptationTime);
                    OnPropertyChanged(() => CanResetPetrolMapCollectTime);
                    // Each of these four assignments runs its own setter. Each one writes to the
                    // ECU again whenever the new value differs from the one in Model.
                    GasMapAndAdaptationTime = MMGasMapAndAdaptivityTime.FirstOrDefault();
                    PetrolMapCollectTime = MMPetrolMapCollectTime.FirstOrDefault();
                    // The tolerance resets to the option whose Value is 10 and the max correction
                    // to the one whose Value is 25.
                    AdaptivityTolerance = MMAdaptivityTolerance.FirstOrDefault(x => x.Value == 10);//Default value
                    AdaptivityMaxCorr = MMAdaptivityMaxCorrection.FirstOrDefault(x => x.Value == 25);//Default value
                    // Publishes the new method Id to the shared AppView instance, after the
                    // dependent resets above.
                    Aura.Core.Common.AppView.Instance.AdaptationMethodId = _adaptivityMethodModel.Id;
                }
            }
        }

        /// <summary>
        /// Unknown tolerance values become an "Other" option, as in CollectAvgAcc.
        /// </summary>
        public MMAdaptivityTolerance AdaptivityTolerance
        {
            get
            {
                _adaptivityToleranceModel = MMAdaptivityTolerance.FirstOrDefault(x => x.Value == this["adaptivity_tolerance"].Value);
                if (_adaptivityToleranceModel == null)
                {
                    _adaptivityToleranceModel = new MMAdaptivityTolerance()
                    {
                        Title = Strings.Other,
                        Id = this["adaptivity_tolerance"].Value,
                        Value = (int)this["adaptivity_tolerance"].Value
                    };
                    MMAdaptivityTolerance.Add(_adaptivityToleranceModel);
                }
                return _adaptivityToleranceModel;
            }
            set
            {

                if (this["adaptivity_tolerance"].Value != value.Value)
                {
                    _adaptivityToleranceModel = value;
                    var oldValue = MMAdaptivityTolerance.FirstOrDefault(x => x.Value == this["adaptivity_tolerance"].Value);
                    this["adaptivity_tolerance"].Value = value.Value;
                    // The percentage parameter is kept next to the raw value and changes with it
                    // on both the write path and the rollback path.
                    this["adaptivity_tolerance_percentage"].Value = value.Percentage;

                    if (!WriteParameterSuccess((byte)EcuCommand.ModelMapSettings))
                    {
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
                        {
                            _adaptivityToleranceModel = oldValue;
                            this["adaptivity_tolerance"].Value = (long)oldValue.Value;
                            this["adaptivity_tolerance_percentage"].Value = oldValue.Percentage;
                            OnPropertyChanged("AdaptivityTolerance");
                        }));
                        return;
                    }
                    SetProfileParameter(this["adaptivity_tolerance"]);
                }
                // Raised even when the value did not change, so the bound combo box is refreshed
                // in that case too.
                OnPropertyChanged(() => AdaptivityTolerance);
            }
        }

        /// <summary>
        /// Unknown max-correction values become an "Other" option. The setter follows the settings
        /// pattern and notifies unconditionally at the end.
        /// </summary>
        public MMAdaptivityMaxCorrection AdaptivityMaxCorr
        {
            get
            {
                _adaptivityMaxCorrModel = MMAdaptivityMaxCorrection.FirstOrDefault(x => x.Value == this["adaptivity_max_correction"].Value);
                if (_adaptivityMaxCorrModel == null)
                {
                    _adaptivityMaxCorrModel = new MMAdaptivityMaxCorrection()
                    {
                        Title = Strings.Other,
                        Id = this["adaptivity_max_correction"].Value,
                        Value = (int)this["adaptivity_max_correction"].Value
                    };
                    MMAdaptivityMaxCorrection.Add(_adaptivityMaxCorrModel);
                }
                return _adaptivityMaxCorrModel;
            }
            set
            {
                if (this["adaptivity_max_correction"].Value != value.Value)
                {
                    _adaptivityMaxCorrModel = value;
                    var oldValue = MMAdaptivityMaxCorrection.FirstOrDefault(x => x.Value == this["adaptivity_max_correction"].Value);
                    this["adaptivity_max_correction"].Value = value.Value;

                    if (!WriteParameterSuccess((byte)EcuCommand.ModelMapSettings))
                    {
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
                        {
                            _adaptivityMaxCorrModel = oldValue;
                            this["adaptivity_max_correction"].Value = (long)oldValue.Value;
                            OnPropertyChanged("AdaptivityMaxCorr");
                        }));
                        return;
                    }
                    SetProfileParameter(this["adaptivity_max_correction"]);
                }
                OnPropertyChanged(() => AdaptivityMaxCorr);
            }
        }

        /// <summary>
        /// The getter returns the cached selection and falls back to the first option; it does not
        /// look up the ECU value in collect_time_on_petrol.
        /// </summary>
        public MMPointsCollectionTime PetrolPointsCollectTime
        {
            get
            {
                return _petrolPointsCollectTimeModel ?? (_petrolPointsCollectTimeModel = MMPointsCollectionTimes.FirstOrDefault());
            }
            set
            {
                if (this["collect_time_on_petrol"].Value != value.Value)
                {
                    // The rollback target is the first option in the list, not the value that was
                    // selected before.
                    var oldValue = MMPointsCollectionTimes.FirstOrDefault();
                    _petrolPointsCollectTimeModel = value;
                    this["collect_time_on_petrol"].Value = value.Value;

                    // Sent as a raw ModelMapStatus write: the Petrol type byte followed by the
                    // time value. On success, status is re-read by WriteParameterSuccess.
                    if (!WriteParameterSuccess((byte)EcuCommand.ModelMapStatus, this["collect_time_on_petrol"], false, (byte)MMPointsCollectionTimeType.Petrol))
                    {
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
                        {
                            _petrolPointsCollectTimeModel = oldValue;
                            this["collect_time_on_petrol"].Value = oldValue.Value;
                            OnPropertyChanged("PetrolPointsCollectTime");
                        }));
                        return;
                    }
                    SetProfileParameter(this["collect_time_on_petrol"]);
                    OnPropertyChanged(() => PetrolPointsCollectTime);
                    // The reset flag is notified so that its getter runs again and refreshes
                    // PetrolPointsCollectTimeSpan.
                    OnPropertyChanged(() => CanResetPetrolCollectionTime);
                }
            }
        }

        /// <summary>
        /// Gas counterpart of PetrolPointsCollectTime: it uses the cached getter, rolls back to the
        /// first option, and sends the Gas type byte before the value.
        /// </summary>
        public MMPointsCollectionTime GasPointsCollectTime
        {
            get
            {
                return _gasPointsCollectTimeModel ?? (_gasPointsCollectTimeModel = MMPointsCollectionTimes.FirstOrDefault());
            }
            set
            {
                if (this["collect_time_on_gas"].Value != value.Value)
                {
                    _gasPointsCollectTimeModel = value;
                    var oldValue = MMPointsCollectionTimes.FirstOrDefault();
                    this["collect_time_on_gas"].Value = value.Value;

                    if (!WriteParameterSuccess((byte)EcuCommand.ModelMapStatus, this["collect_time_on_gas"], false, (byte)MMPointsCollectionTimeType.Gas))
                    {
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
                        {
                            _gasPointsCollectTimeModel = oldValue;
                            this["collect_time_on_gas"].Value = (long)oldValue.Value;
                            OnPropertyChanged("GasPointsCollectTime");
                        }));
                        return;
                    }
                    SetProfileParameter(this["collect_time_on_gas"]);
                    OnPropertyChanged(() => GasPointsCollectTime);
                    OnPropertyChanged(() => CanResetGasPointsCollectTime);
                }
            }
        }

        /// <summary>
        /// Unknown auto-lock values become an "Other" option. Its value also sets the threshold
        /// that CollectedPoints compares petrol-point counts against.
        /// </summary>
        public MMPetrolMapAutoLock PetrolMapAutoLock
        {
            get
            {
                _petrolMapAutoLock = MMPetrolMapAutoLock.FirstOrDefault(x => x.Value == this["petrol_map_auto_lock"].Value);
                if (_petrolMapAutoLock == null)
                {
                    _petrolMapAutoLock = new MMPetrolMapAutoLock()
                    {
                        Title = Strings.Other,
                        Id = this["petrol_map_auto_lock"].Value,
                        Value = (int)this["petrol_map_auto_lock"].Value
                    };
                    MMPetrolMapAutoLock.Add(_petrolMapAutoLock);
                }
                return _petrolMapAutoLock;
            }
            set
            {
                if (this["petrol_map_auto_lock"].Value != value.Value)
                {
                    _petrolMapAutoLock = value;
                    var oldValue = MMPetrolMapAutoLock.FirstOrDefault(x => x.Value == this["petrol_map_auto_lock"].Value);
                    this["petrol_map_auto_lock"].Value = value.Value;

                    if (!WriteParameterSuccess((byte)EcuCommand.ModelMapSettings))
                    {
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
                        {
                            _petrolMapAutoLock = oldValue;
                            this["petrol_map_auto_lock"].Value = (long)oldValue.Value;
                            OnPropertyChanged("PetrolMapAutoLock");
                        }));
                        return;
                    }
                    SetProfileParameter(this["petrol_map_auto_lock"]);
                    OnPropertyChanged(() => PetrolMapAutoLock);
                }
            }
        }

        /// <summary>
        /// Unknown adaptation types become an "Other" option. The setter follows the settings
        /// write, rollback and profile pattern.
        /// </summary>
        public MMAdaptationType AdaptationType
        {
            get
            {
                _adaptationTypeModel = MMAdaptationType.FirstOrDefault(x => x.Value == this["adaptation_type"].Value);
                if (_adaptationTypeModel == null)
                {
                    _adaptationTypeModel = new MMAdaptationType()
                    {
                        Title = Strings.Other,
                        Id = this["adaptation_type"].Value,
                        Value = (int)this["adaptation_type"].Value
                    };
                    MMAdaptationType.Add(_adaptationTypeModel);
                }
                return _adaptationTypeModel;
            }
            set
            {

                if (this["adaptation_type"].Value != value.Value)
                {
                    _adaptationTypeModel = value;
                    var oldValue = MMAdaptationType.FirstOrDefault(x => x.Value == this["adaptation_type"].Value);
                    this["adaptation_type"].Value = value.Value;

                    if (!WriteParameterSuccess((byte)EcuCommand.ModelMapSettings))
                    {
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
                        {
                            _adaptationTypeModel = oldValue;
                            this["adaptation_type"].Value = (long)oldValue.Value;
                            OnPropertyChanged("AdaptationType");
                        }));
                        return;
                    }
                    SetProfileParameter(this["adaptation_type"]);
                    OnPropertyChanged(() => AdaptationType);
                }
            }
        }

        /// <summary>
        /// When no option matches the ECU value, the first option is returned, without adding an
        /// "Other" entry.
        /// </summary>
        public MMAdaptationTime AdaptationTime
        {
            get
            {
                _adaptationTimeModel = MMAdaptationTime.FirstOrDefault(x => x.Value == this["adaptation_time"].Value);
                if (_adaptationTimeModel == null)
                {
                    _adaptationTimeModel = MMAdaptationTime.FirstOrDefault();
                }
                return _adaptationTimeModel;
            }
            set
            {

                if (this["adaptation_time"].Value != value.Value)
                {
                    _adaptationTimeModel = value;
                    var oldValue = MMAdaptationTime.FirstOrDefault(x => x.Value == this["adaptation_time"].Value);
                    this["adaptation_time"].Value = value.Value;

                    if (!WriteParameterSuccess((byte)EcuCommand.ModelMapSettings))
                    {
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
                        {
                            _adaptationTimeModel = oldValue;
                            this["adaptation_time"].Value = (long)oldValue.Value;
                            OnPropertyChanged("AdaptationTime");
                        }));
                        return;
                    }
                    // A second settings write follows the first successful one. If that second
                    // write fails, only Model is reset; the cached selection is left as it is and
                    // no dispatcher rollback is queued.
                    if (!WriteParameterSuccess((byte)EcuCommand.ModelMapSettings))
                    {
                        this["adaptation_time"].Value = (long)oldValue.Value;
                    }
                    SetProfileParameter(this["adaptation_time"]);
                    OnPropertyChanged(() => AdaptationTime);
                }
            }
        }

        /// <summary>
        /// Uses the cached getter like the point collection times. The setter sends the
        /// GasAdaptation type byte followed by the new value.
        /// </summary>
        public MMGasMapAndAdaptivityTime GasMapAndAdaptationTime
        {
            get
            {
                return _gasMapAndAdaptationTimeModel ?? (_gasMapAndAdaptationTimeModel = MMGasMapAndAdaptivityTime.FirstOrDefault());
            }
            set
            {

                if (this["map_collect_gas_time"].Value != value.Value)
                {
                    _gasMapAndAdaptationTimeModel = value;
                    // The rollback target is the first option, so a failed write returns the
                    // selection to the list default.
                    var oldValue = MMGasMapAndAdaptivityTime.FirstOrDefault();
                    this["map_collect_gas_time"].Value = value.Value;

                    if (!WriteParameterSuccess((byte)EcuCommand.ModelMapStatus, this["map_collect_gas_time"], false, (byte)MMPointsCollectionTimeType.GasAdaptation))
                    {
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
                        {
                            _gasMapAndAdaptationTimeModel = oldValue;
                            this["map_collect_gas_time"].Value = (long)oldValue.Value;
                            OnPropertyChanged("GasMapAndAdaptationTime");
                        }));
                        return;
                    }
                    SetProfileParameter(this["map_collect_gas_time"]);
                    OnPropertyChanged(() => GasMapAndAdaptationTime);
                    // Notifying the reset flag makes its getter recompute
                    // GasMapAndAdaptationTimeSpan, which may be the "always" text.
                    OnPropertyChanged(() => CanResetGasMapAndAdaptationTime);
                }
            }
        }

        /// <summary>
        /// Same as GasMapAndAdaptationTime, but for map_collect_petrol_time, sending the PetrolMap
        /// type byte.
        /// </summary>
        public MMPetrolMapCollectTime PetrolMapCollectTime
        {
            get
            {
                return _petrolMapCollectTimeModel ?? (_petrolMapCollectTimeModel = MMPetrolMapCollectTime.FirstOrDefault());
            }
            set
            {
                if (this["map_collect_petrol_time"].Value != value.Value)
                {
                    _petrolMapCollectTimeModel = value;
                    var oldValue = MMPetrolMapCollectTime.FirstOrDefault();
                    this["map_collect_petrol_time"].Value = value.Value;

                    if (!WriteParameterSuccess((byte)EcuCommand.ModelMapStatus, this["map_collect_petrol_time"], false, (byte)MMPointsCollectionTimeType.PetrolMap))
                    {
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
                        {
                            _petrolMapCollectTimeModel = oldValue;
                            this["map_collect_petrol_time"].Value = (long)oldValue.Value;
                            OnPropertyChanged("PetrolMapCollectTime");
                        }));
                        return;
                    }
                    SetProfileParameter(this["map_collect_petrol_time"]);
                    OnPropertyChanged(() => PetrolMapCollectTime);
                    OnPropertyChanged(() => CanResetPetrolMapCollectTime);
                }
            }
        }

        #region Command

        /// <summary>
        /// The command can run only while the ECU can be queried.
        /// </summary>
        private bool SetAdaptationCommandCanExecute(object arg)
        {
            return EcuControlService.CanQuery;
        }

        /// <summary>
        /// Toggles adaptation: from WaitingCommand it asks for CollectingPetrolPoints, and from any
        /// other status it asks for WaitingCommand. Both requests are sent as StartAdaptation with
        /// the whole Model.
        /// </summary>
        private void SetAdaptationCommandExecute(object obj)
        {
            try
            {
                if (AdaptationProgressStatus == (long)ModelMapStatus.WaitingCommand)
                {
                    EcuControlService.SetAdaptationProgress((byte)EcuCommand.ModelMapStatus, Model, (byte)MMAdaptationProgress.StartAdaptation, (byte)ModelMapStatus.CollectingPetrolPoints);
                }
                else
                {
                    EcuControlService.SetAdaptationProgress((byte)EcuCommand.ModelMapStatus, Model, (byte)MMAdaptationProgress.StartAdaptation, (byte)ModelMapStatus.WaitingCommand);
                }
                // Raises the dependent status notifications, including IsStarted, which the
                // AdaptationProgressStatus setter does not notify.
                OnPropertyChanged(() => AdaptationProgressStatus);
                OnPropertyChanged(() => AdaptationProgressText);
                OnPropertyChanged(() => CollectedPoints);
                OnPropertyChanged(() => TimeLeft);
                OnPropertyChanged(() => IsStarted);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Created once in the constructor with a private setter, so bindings keep the same
        /// instance.
        /// </summary>
        public ICommand SetAdaptationCommand { get; private set; }
        #endregion
    }
}
