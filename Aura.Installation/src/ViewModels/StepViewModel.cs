/*
 * Base view model for an installation step that edits a list of ECU parameters, records each edit
 * as a change row, and writes the values to the ECU or to the driver profile. BeginEdit takes a
 * snapshot of each parameter value by key. OnParameterChanged then either marks the step dirty or,
 * when auto-save is on, runs the write command at once. A write validates, sends the parameters
 * grouped by command byte, updates the profile and calls BeginEdit again so the written values
 * become the new baseline. Cancel restores the snapshot with CancelEdit followed by BeginEdit.
 * Subclasses hook into this flow through the virtual Parameters* and On* methods.
 */
using Aura.Comm.Models.ECU;
using Aura.Core;
using Aura.Core.Common;
using Aura.Core.Common.Interfaces;
using Aura.Core.Events;
using Aura.Core.Extensions;
using Aura.Core.Models;
using Aura.Core.MVVM;
using Aura.Diagnostic.ViewModels;
using Aura.Installation.Models;
using FluentValidation;
using Microsoft.Practices.Prism.Events;
using Unity;
using MahApps.Metro.Controls.Dialogs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Aura.Installation.Resources;
using System.Reflection;
using Aura.Installation.Views;
using CommonServiceLocator;
using Aura.Installation.Views.Settings;
using Aura.Comm.Views;

namespace Aura.Installation.ViewModels
{
    /// <summary>
    /// Implements IEditableObject over the Model list: BeginEdit opens an edit session with a
    /// snapshot, CancelEdit rolls back to it, and EndEdit drops it.
    /// </summary>
    public abstract class StepViewModel : DiagnosticBaseViewModel, IEditableObject
    {
        /// <summary>
        /// Sorted and grouped by the Group property, so the changes dialog lists the change rows
        /// under one header per group.
        /// </summary>
        private CollectionViewSource _collectionViewSource;

        /// <summary>
        /// Holds the pending change rows shown through Changes. OnParameterChanged looks rows up by
        /// translated title, and it drops a row when the value returns to its old value.
        /// </summary>
        private ThreadSafeObservableCollection<ParameterChange> _changesDictionary;

        /// <summary>
        /// Maps each parameter Key to its Value as BeginEdit captured it; it is null outside an
        /// edit session. CancelEdit and RemoveChangedParameters restore from it. Keys must be
        /// unique, because Dictionary.Add throws on a duplicate.
        /// </summary>
        private Dictionary<string, long> _modelState;

        /// <summary>
        /// Static, so one value is shared by every step. InitializeCommandExecute reloads it from
        /// the "save_with_enter" setting. When it is true, OnParameterChanged writes at once
        /// instead of only setting IsDirty.
        /// </summary>
        public static bool AutoSave = true;
        /// <summary>
        /// Static gate on the immediate write in OnParameterChanged; the ExeptionWasThrown setter
        /// sets it back to true after a rollback.
        /// </summary>
        public static bool CanSaveParamtersImidiatly = true;

        private bool _isEnabled;

        private bool _isDirty;

        /// <summary>
        /// The Model setter copies into this list instead of replacing it, so the same list
        /// instance lives for the whole lifetime of the view model.
        /// </summary>
        private List<IEcuParameter> _model;

        private bool _exeptionWasThrown;

        /// <summary>
        /// Subscribes to DriverProfileChanged with a strong reference kept alive, so each profile
        /// change re-runs InitializeCommand. The change collection and its view are built on the UI
        /// dispatcher, because a CollectionViewSource belongs to the thread that creates it.
        /// </summary>
        protected StepViewModel()
        {
            var sw = new Stopwatch();
            sw.Start();
            this._model = new List<IEcuParameter>();

            EventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
            EventAggregator.GetEvent<DriverProfileChanged>().Subscribe(this.DriverProfileChangedFired, true);

            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    this._changesDictionary = new ThreadSafeObservableCollection<ParameterChange>();

                    this._collectionViewSource = new CollectionViewSource { Source = this._changesDictionary };

                    this._collectionViewSource.SortDescriptions.Add(new SortDescription("Group", ListSortDirection.Ascending));

                    this._collectionViewSource.GroupDescriptions.Add(new PropertyGroupDescription("Group"));
                }
                catch (Exception)
                {

                }
            });

            this.InitializeCommand =
                new AsyncCommand(this.InitializeCommandExecute, this.InitializeCommandCanExecute);

            this.WriteParametersCommand =
                new AsyncCommand(this.WriteParametersCommandExecute, this.WriteParametersCommandCanExecute);

            this.DeinitializeCommand =
                new AsyncCommand(this.DeinitializeCommandExecute, this.DeinitializeCommandCanExecute);

            this.CancelParametersCommand =
                new AsyncCommand(this.CancelParametersCommandExecute, this.CancelParametersCommandCanExecute);

            this.ShowViewChangesCommand =
                new AsyncCommand(this.ShowViewChangesCommandExecute, this.ShowViewChangesCommandCanExecute);

            this.ShowMMSettingsCommand =
               new AsyncCommand(this.ShowMMSettingsCommandExecute, this.ShowMMSettingsCommandCanExecute);
            sw.Stop();
            var result = sw.Elapsed;
        }

        /// <summary>
        /// Fills the given model from the ECU when it can be queried, and otherwise loads the
        /// values from the driver profile into the same list.
        /// </summary>
        protected void GetParameters(byte command, IList<IEcuParameter> model, params byte[] payload)
        {
            if (this.EcuControlService.CanQuery)
            {
                this.EcuControlService.GetCommandParameters(command, model, payload);
            }
            else
            {
                DriverProfileService.LoadProfileParameters(model);
            }
        }

        /// <summary>
        /// Nothing happens for a null or empty sequence. The profile update runs on a background
        /// task that is not awaited, so the method returns before the update finishes, and errors
        /// are only logged.
        /// </summary>
        public void SetProfileParameters(IEnumerable<IEcuParameter> parameters)
        {
            if (parameters != null && parameters.Count() > 0)
            {
                var task = Task.Factory.StartNew(() =>
                {
                    try
                    {
                        DriverProfileService.UpdateProfileParameters(parameters);
                    }
                    catch (Exception ex)
                    {
                        this.LogService.WriteErrorLog(ex);
                    }
                });
            };
        }

        /// <summary>
        /// Stores the whole Model in the driver profile on a background task, then writes the
        /// elapsed time and the parameter count to the console.
        /// </summary>
        public void SetProfileParameters()
        {
            var task = Task.Factory.StartNew(() =>
            {
                var sw = new Stopwatch();
                sw.Start();
                try
                {
                    DriverProfileService.UpdateProfileParameters(this.Model);
                }
                catch (Exception ex)
                {
                    this.LogService.WriteErrorLog(ex);
                }
                sw.Stop();
                Console.WriteLine(sw.Elapsed + " <---> " + Model.Count);
            });
        }

        /// <summary>
        /// Only stores the parameter in the profile while the ECU cannot be queried. When it can be
        /// queried, WriteParametersCommandExecute updates the profile itself after writing.
        /// </summary>
        protected void SetProfileParameter(IEcuParameter parameter)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException("parameter");
            }

            if (!this.EcuControlService.CanQuery)
            {
                var task = Task.Factory.StartNew(() =>
                {
                    try
                    {
                        DriverProfileService.UpdateProfileParameters(new[] { parameter });
                    }
                    catch (Exception ex)
                    {
                        this.LogService.WriteErrorLog(ex);
                    }
                });
            }
        }

        /// <summary>
        /// Offline counterpart for map parameters: the list goes to UpdateAllMapProfileParameters
        /// on a background task, and only while the ECU cannot be queried.
        /// </summary>
        protected void SetAllMapProfileParameter(List<IEcuParameter> parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }
            if (!this.EcuControlService.CanQuery)
            {
                var task = Task.Factory.StartNew(() =>
                {
                    try
                    {
                        DriverProfileService.UpdateAllMapProfileParameters(parameters);
                    }
                    catch (Exception ex)
                    {
                        this.LogService.WriteErrorLog(ex);
                    }
                });
            }
        }

        public override void ReleaseResources()
        {
        }

        /// <summary>
        /// Returns false only when adaptation is running and the user answers No. If the user
        /// answers Yes and stopping fails, an error box is shown, but the method still returns true
        /// and IsAdaptationStarted stays set.
        /// </summary>
        public bool AskToStopAdaptation()
        {
            var result = true;

            if (AppView.Instance.IsAdaptationStarted)
            {
                var result1 = MessageBox.Show(Strings.AskDisableAdaptation, Strings.AdaptationInProgress, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No, MessageBoxOptions.ServiceNotification);

                if (result1 == MessageBoxResult.Yes)
                {
                    
                    try
                    {
                        this.EcuControlService.StopAdaptation();
                        AppView.Instance.IsAdaptationStarted = false;
                    }
                    catch
                    {
                        MessageBox.Show(Strings.FailedToStopAdaptation, Strings.ErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Re-runs initialization through the command, so the same subscription and setting refresh
        /// happen as on first load.
        /// </summary>
        public void Update()
        {
            if (this.InitializeCommand != null)
            {
                this.InitializeCommand.Execute(null);
            }
        }

        public virtual void DriverProfileChangedFired(DriverProfile obj)
        {
            if (this.InitializeCommand != null)
            {
                this.InitializeCommand.Execute(null);
            }
        }

        /// <summary>
        /// Set only by InitializeEngineType; it stays at its default until that method runs.
        /// </summary>
        public EngineType EngineType { get; private set; }

        /// <summary>
        /// Initializes the type of the engine.
        /// </summary>
        public void InitializeEngineType()
        {
            try
            {
                var engineTypes = ParameterTypeService.EngineTypes;
                var engineModel = this.EcuParameterService.GetCommandParameters(EcuCommand.Read_Cilynders_Type).ToList();

                var currentEngine = engineModel.FirstOrDefault(x => x.Key == "engine_type");

                // If engine_type is missing or matches nothing, the catch falls back to the first
                // engine type. A match that returns null instead would make
                // AdaptationViewModel.CalculateRowHraders throw.
                this.EngineType = engineTypes.FirstOrDefault(x => x.Id == currentEngine.Value);
            }
            catch
            {
                this.EngineType = ParameterTypeService.EngineTypes.FirstOrDefault();
            }
        }

        /// <summary>
        /// Match is case-insensitive and skips parameters with an empty key; returns null when no
        /// parameter matches. key must not be null once any keyed parameter is reached.
        /// </summary>
        public IEcuParameter GetParameter(string key)
        {
            return this.Model.FirstOrDefault(x => !string.IsNullOrEmpty(x.Key) && x.Key.ToLower() == key.ToLower());
        }

        /// <summary>
        /// Bound by EcuParameterChangesView, which ShowViewChangesCommandExecute opens with this
        /// object as its DataContext.
        /// </summary>
        public ICollectionView Changes
        {
            get
            {
                return this._collectionViewSource.View;
            }
        }

        /// <summary>
        /// Appends to the existing list, unlike the Model setter, which clears the list first.
        /// </summary>
        protected void AddRange(IEnumerable<IEcuParameter> parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            this._model.AddRange(parameters);
        }

        /// <summary>
        /// Single throws InvalidOperationException when no public property has that exact,
        /// case-sensitive name.
        /// </summary>
        public object GetObjectParameterValue(object obj, string propertyName)
        {
            return obj.GetType().GetProperties().Single(x => x.Name == propertyName).GetValue(obj, null);
        }

        /// <summary>
        /// Synchronous form of CancelParametersCommandExecute, with no delay and no error dialog.
        /// It acts only while the ECU can be queried and rows are pending.
        /// </summary>
        public void CancelParametersImidiatly()
        {
            if (_changesDictionary.Count > 0 && this.EcuControlService.CanQuery)
            {
                this.IsEnabled = false;
                try
                {                                      
                    this.ParametersCancelling();
                    this.CancelEdit();
                    this.BeginEdit();
                    // An empty property name tells WPF that every property changed, so all
                    // bindings reread the restored values.
                    this.OnPropertyChanged(string.Empty);
                    this.ParametersCancelled();
                }
                catch (Exception ex)
                {
                    this.LogService.WriteErrorLog(ex);
                }
                finally
                {
                    this.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Starts a session: clears the change rows, snapshots each parameter's value by key and
        /// clears IsDirty. Parameters with command 0xF4 or 0xF3 are left out of the snapshot, so
        /// CancelEdit never restores them.
        /// </summary>
        public void BeginEdit()
        {
            if (this.Model == null)
            {
                throw new ArgumentNullException("Model");
            }
            _changesDictionary.Clear();
            this._modelState = new Dictionary<string, long>();
            foreach (var param in this.Model.Where(param => param.Command != 0xF4 && param.Command != 0xF3))
            {
                this._modelState.Add(param.Key, param.Value);
            }

            this.IsDirty = false;
        }

        /// <summary>
        /// Ends the session without restoring values; a later CancelEdit then only clears IsDirty.
        /// </summary>
        public void EndEdit()
        {
            _changesDictionary.Clear();
            this._modelState = null;
        }

        /// <summary>
        /// Writes every snapshot value back through the key indexer, then clears the rows and the
        /// snapshot. With no open session, only IsDirty is reset.
        /// </summary>
        public void CancelEdit()
        {
            if (this.Model == null)
            {
                throw new ArgumentNullException("Model");
            }

            if (this._modelState != null)
            {
                foreach (var key in this._modelState.Keys)
                {
                    this[key].Value = this._modelState[key];
                }
                _changesDictionary.Clear();
                this._modelState = null;
            }

            this.IsDirty = false;
        }


        /// <summary>
        /// Disables the step, then lets subclasses react. An exception from OnDisconnected is
        /// logged, and the step stays disabled.
        /// </summary>
        private void EcuDisconnectedEventFired(object obj)
        {
            try
            {
                this.IsEnabled = false;
                this.OnDisconnected();
            }
            catch (Exception ex)
            {
                this.LogService.WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Ignored unless the ECU can actually be queried at the time the event arrives.
        /// </summary>
        private void EcuConnectedEventFired(object payload)
        {
            try
            {
                if (this.EcuControlService.CanQuery)
                {
                    this.OnConnected();
                }
            }
            catch (Exception ex)
            {
                this.LogService.WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Default re-enables every parameter, while IsEnabled on the step itself has already been
        /// set to false by the caller.
        /// </summary>
        protected virtual void OnDisconnected()
        {
            this.Model.ForEach(x => x.IsEnabled = true);
        }

        protected virtual void OnConnected()
        {
            this.IsEnabled = true;
        }

        protected virtual void OnDeinitialize()
        {
        }

        protected virtual void OnInitialize()
        {
        }

        /// <summary>
        /// Runs at the start of a write, before anything is sent. A FluentValidation
        /// ValidationException thrown here is shown by WriteParametersCommandExecute with its
        /// errors joined line by line.
        /// </summary>
        protected virtual void ValidateWriteState()
        {
            this.Validate();
        }

        /// <summary>
        /// Reverts the pending changes of one group. groupName must be the translated group name,
        /// because OnParameterChanged stores Group translated. Rows are copied into a separate list
        /// first, so the change collection is not modified while it is being enumerated. A missing
        /// snapshot or key throws, and the exception is logged.
        /// </summary>
        protected void RemoveChangedParameters(string groupName)
        {
            if (Changes != null)
            {
                try
                {
                    var changesWithgroupName = new List<ParameterChange>();
                    foreach (ParameterChange parameterToCancel in this.Changes.SourceCollection)
                    {
                        if (parameterToCancel.Group == groupName)
                        {
                            changesWithgroupName.Add(parameterToCancel);
                        }
                    }
                    if (changesWithgroupName.Count > 0)
                    {
                        foreach (var rParameter in changesWithgroupName)
                        {
                            // Finds the model parameter by translated title and key, and restores
                            // it from the snapshot when it is found.
                            IEcuParameter paramFl = Model.FirstOrDefault(x => TranslationResource.GetValue(x.Title) == rParameter.Title && x.Key == (rParameter?.Key ?? null));
                            if (paramFl != null)
                                paramFl.Value = _modelState[paramFl.Key];
                            // Passing OldValue as the new value makes OnParameterChanged find the
                            // row and remove it, because the two values match. With AutoSave on,
                            // this call can also start WriteParametersCommand.
                            OnParameterChanged(rParameter.Title, rParameter.OldValue, rParameter.OldValue, rParameter.Group, true, true, null, true);
                        }
                        this.OnPropertyChanged(string.Empty);
                    }
                }
                catch (Exception e)
                {
                    this.LogService.WriteErrorLog(e);
                }
            }
        }

       
        /// <summary>
        /// Records one change for the changes view and then either updates IsDirty or saves at
        /// once. Example: a parameter titled T changes from 5 to 7, so a row is added with OldValue
        /// "5" and Value "7". It changes again to 9, and the row's Value becomes "9". It changes
        /// back to 5, the lookup finds the row, "5" equals "5", and the row is removed.
        /// </summary>
        protected void OnParameterChanged(string title, object value = null, object oldvalue = null, String group = null, bool visible = true, bool add = true, string key = null, bool showDirty = true)
        {
            if (!String.IsNullOrEmpty(title) && _changesDictionary != null)
            {
                var translatedTitle = TranslationResource.GetValue(title);

                // Lookup is by translated title only, so parameters with the same translated title
                // in different groups share one row.
                ParameterChange changeItem = _changesDictionary.FirstOrDefault(x => x.Title == translatedTitle);

                // Booleans become "ON"/"OFF" before the comparison with OldValue, which stores the
                // same text.
                if (value is bool)
                {
                    value = ((bool)value == true) ? "ON" : "OFF"; 
                }

                if (oldvalue is bool)
                {
                    oldvalue = ((bool)oldvalue == true) ? "ON" : "OFF"; 
                }

                if (changeItem != null)
                {
                    if (changeItem.OldValue == value?.ToString())
                    {
                        _changesDictionary.Remove(changeItem);
                    }
                    else
                    {
                        changeItem.Value = value?.ToString();
                    }
                }
                else if (add)
                {
                    if (!string.IsNullOrEmpty(group))
                    {
                        // Table cells of the temperature-step group and of the pressure-step group
                        // (except reductor pressure) are shown as one row titled with the
                        // uppercased table label and with empty values. The lookup above used the
                        // cell's own title, so each later cell still adds a row, but the duplicate
                        // check below makes that row invisible.
                        if (group == "title.temperaturestep" || (group == "title.pressurestep" && translatedTitle != Strings.ReductorPressure))
                        {
                           translatedTitle = Strings.TableLabel.ToUpper();
                           oldvalue = String.Empty;
                           value = String.Empty;
                           visible = true;
                        }
                        // Group is stored translated; RemoveChangedParameters compares against
                        // this translated value.
                        group = TranslationResource.GetValue(group);
                        if ((_changesDictionary.FirstOrDefault(x => x.Title == translatedTitle && x.Group == group) != null))
                        {
                            visible = false;
                        }
                    }
                    changeItem = new ParameterChange
                    {
                        Title = translatedTitle,
                        OldValue = oldvalue?.ToString(),
                        Group = group,
                        Value = value?.ToString(),
                        IsVisible = visible,
                        Key = key
                    };
                    _changesDictionary.Add(changeItem);
                }
            }
            // Manual-save path: used when auto-save is off and always by
            // DriverProfileEditViewModel.
            if (!AutoSave || this is DriverProfileEditViewModel)
            {
                // IsDirty changes only when showDirty is set and the ECU can be queried or
                // IgnoreConnection is set; otherwise it keeps its previous value.
                if ((this.EcuControlService.CanQuery && showDirty) || (IgnoreConnection && showDirty))
                {
                    this.IsDirty = _changesDictionary?.Count > 0;
                }
            }
            else
            {
                // Auto-save path: writes at once unless a write is already running. A change made
                // while IsBusy is only recorded as a row.
                if (!IsBusy && Model != null)
                {
                    if (this.EcuControlService.CanQuery || this.EcuControlService.IsConnectionLost)
                    {
                        if (CanSaveParamtersImidiatly)
                        {
                            WriteParametersCommand.Execute(null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Setting true triggers a rollback. With AutoSave on, pending changes are cancelled (if
        /// connected) and immediate saving is allowed again. With AutoSave off, changes are
        /// cancelled only when a gas_type or Valve_type row is pending. Setting false has no side
        /// effect.
        /// </summary>
        public bool ExeptionWasThrown
        {
            get
            {
                return _exeptionWasThrown;
            }
            set
            {
                _exeptionWasThrown = value;
                if (AutoSave && _exeptionWasThrown)
                {
                    CancelParametersImidiatly();
                    CanSaveParamtersImidiatly = true;
                }
                else if (_exeptionWasThrown && _changesDictionary != null)
                {
                    if (_changesDictionary.Any(x => x.Key == "gas_type") || _changesDictionary.Any(x => x.Key == "Valve_type"))
                    {
                        CancelParametersImidiatly();
                    }
                }
            }
        }


        /// <summary>
        /// When set, OnParameterChanged updates IsDirty even while the ECU cannot be queried.
        /// </summary>
        protected bool IgnoreConnection { get; set; }

        public IEventAggregator EventAggregator { get; }

        public int Count
        {
            get
            {
                if (this.Model != null)
                {
                    return this.Model.Count();
                }

                return 0;
            }
        }

        public bool IsDirty
        {
            get
            {
                return this._isDirty;
            }
            protected set
            {
                this._isDirty = value;
                this.OnPropertyChanged(() => this.IsDirty);
            }
        }

        public bool IsEnabled
        {
            get
            {
                return this._isEnabled;
            }
            set
            {
                this._isEnabled = value;
                this.OnPropertyChanged(() => this.IsEnabled);
            }
        }

        /// <summary>
        /// Returns null instead of throwing for a null key, a null Model or a key that matches
        /// nothing, because the exceptions thrown inside are caught here. Matching is
        /// case-insensitive, as in GetParameter.
        /// </summary>
        protected IEcuParameter this[string key]
        {
            get
            {
                try
                {
                   if (key == null)
                   {
                        throw new ArgumentNullException("key");
                   }

                   if (this.Model == null)
                   {
                        throw new ArgumentNullException("Model");
                   }

                   var parameter = this.Model.FirstOrDefault(x => !string.IsNullOrEmpty(x.Key) &&  x.Key.ToLower() == key.ToLower());

                    if (parameter == null)
                    {
                        throw new Exception("Parameter not found: " + key);
                    }

                    return parameter;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// ElementAt throws ArgumentOutOfRangeException for an index outside the list.
        /// </summary>
        protected IEcuParameter this[int index]
        {
            get
            {
                if (this.Model == null)
                {
                    throw new ArgumentNullException("index");
                }

                return this.Model.ElementAt(index);
            }
        }

        /// <summary>
        /// A null value is ignored. A non-null value is copied into the existing list, so
        /// references to Model held elsewhere keep seeing the current parameters.
        /// </summary>
        public IList<IEcuParameter> Model
        {
            get
            {
                return this._model;
            }
            set
            {
                if (value != null)
                {
                    this._model.Clear();
                    this._model.AddRange(value);
                }
            }
        }

        public ICommand WriteParametersCommand { get; private set; }

        public ICommand DeinitializeCommand { get; private set; }

        public ICommand InitializeCommand { get; private set; }

        public ICommand CancelParametersCommand { get; private set; }

        public ICommand ShowViewChangesCommand { get; private set; }

        public ICommand ShowMMSettingsCommand { get; private set; }

        /// <summary>
        /// Requires pending dirty changes, no running write, and an ECU that can be queried or
        /// whose connection was lost; the connection-lost case reaches the notice in the execute
        /// method.
        /// </summary>
        protected virtual bool WriteParametersCommandCanExecute(object arg)
        {
            return !this.IsBusy && this.Model != null && this.IsDirty && (this.EcuControlService.CanQuery || this.EcuControlService.IsConnectionLost);
        }

        /// <summary>
        /// Write flow: validate, send, update the profile, then rebase the snapshot. Every failure
        /// path sets ExeptionWasThrown, whose setter may roll the changes back. Auto-save and
        /// DeinitializeCommandExecute both pass a null obj. The finally block always clears IsBusy,
        /// closes any dialog and re-enables the step.
        /// </summary>
        protected virtual async void WriteParametersCommandExecute(object obj)
        {
          ProgressDialogController progress = null;
          try
          {
              this.IsEnabled = false;
              // Reset first so that setting the flag to true in a catch block is a real transition
              // that triggers the rollback.
              this.ExeptionWasThrown = false;
            this.IsBusy = true;

              this.ValidateWriteState();

              this.ParametersWriting();

              if (this.EcuControlService.CanQuery)
              {
                  this.ParametersWrite();
                  DriverProfileService.UpdateProfileParameters(this.Model);

                  this.IsDirty = false;
                  // BeginEdit clears the change rows and takes the written values as the new
                  // snapshot, so a later cancel returns to them.
                  this.BeginEdit();

                  this.ParametersWritten();
              }
              else if (this.EcuControlService.IsConnectionLost)
              {
                  progress = await this.NotificationService.ShowProgress(Strings.ParametersNotSet, Strings.ConnectionLost);
                  progress?.SetTitle(Strings.ConnectionLost);
                  progress?.SetMessage(Strings.ParametersNotSet);
                  // Blocks the calling thread for three seconds to keep the notice on screen
                  // before finally closes it.
                  Thread.Sleep(3000);
              }
          }
          catch (ValidationException exception)
          {
              this.ExeptionWasThrown = true;

              progress = await this.NotificationService.ShowProgress(string.Join(Environment.NewLine, exception.Errors), Strings.ValidationError);

              Thread.Sleep(3000);
          }
          catch (EcuResponseValidationException exception)
          {
              this.ExeptionWasThrown = true;

              bool answerWithError = true;

              this.LogService.WriteErrorLog(exception);
              if (exception.Error == RequestError.NotAvailableInFWVersion)
              {
                  // For a null obj with no dialog open, the notice is shown as a modal message
                  // over the diagnostic error settings window, and only if that window is open.
                  // Otherwise a progress dialog is used.
                  if (obj == null && progress == null)
                  {
                              answerWithError = false;
                              Application.Current.Dispatcher.Invoke(() =>
                    {
                        var window = Application.Current.Windows.OfType<DiagnosticErrorSettingsView>().SingleOrDefault();
                        if (window != null)
                        {
                            var msgView = new MessageView(window.ActualWidth, "", Strings.NotAvailableInThisFW, Visibility.Collapsed) { Owner = window };
                            msgView.ShowDialog();
                        }
                    });
                }
                else
                {
                    progress = await this.NotificationService.ShowProgress(Strings.NotAvailableInThisFW, Strings.Installation);
                }
              }
              else
              {
                progress = await this.NotificationService.ShowProgress(Strings.UnableToWriteParameters, Strings.ValidationError);
                progress?.SetMessage(string.Format("{0} {1}: {2}", Strings.UnableToWriteParameters, Strings.ErrorCode, exception.ErrorCode));
              }

                    this.ParametersWritingError();

              // The five-second pause applies only when a progress dialog was shown, not after the
              // modal message.
              if (answerWithError)
              {
                  Thread.Sleep(5000);
              }
          }
          catch (Exception exception)
          {
              this.ExeptionWasThrown = true;

              progress = await this.NotificationService.ShowProgress(Strings.UnableToWriteParameters, Strings.Installation);

              this.LogService.WriteErrorLog(exception);

              progress?.SetMessage(Strings.UnableToWriteParameters);
              // For a null obj, the injector controls are refreshed after the failure.
              if (obj == null)
                            this.UpdateInjectorsControls(true);
              Thread.Sleep(3000);
          }
          finally
          {
              this.IsBusy = false;

              if (progress != null)
              {
                  this.NotificationService.CloseProgress(progress);
              }

              this.IsEnabled = true;
          }
        }

        /// <summary>
        /// With CanQuery false, nothing goes to the ECU, and the profile is still updated once per
        /// command group. For the map, page i+1 carries the cells ordered by Id at positions 16·i
        /// to 16·i+15: page 1 holds cells 0–15 and page 16 holds cells 240–255.
        /// </summary>
        public virtual void ParametersWrite()
        {
            // One SetParameters call is made per command byte, carrying all parameters that share
            // that command; the 256 map cells (0x1B) go as 16 pages of 16, as EcuChangesViewModel
            // writes them.
            foreach (var group in this.Model.GroupBy(x => x.Command))
            {
                if (this.EcuControlService.CanQuery)
                {
                    if (group.Key == (byte)EcuCommand.Gasman3Bytes)
                    {
                        var cells = group.OrderBy(x => x.Id).ToList();
                        for (int i = 0; i < 16; i++)
                        {
                            this.EcuControlService.SetParameters(group.Key, cells.Skip(16 * i).Take(16).ToList(), (byte)(i + 1));
                        }
                    }
                    else
                    {
                        this.EcuControlService.SetParameters(group.Key, group.ToArray());
                    }
                }
                // This sits inside the loop, so the whole Model is stored in the profile once for
                // every command group.
                DriverProfileService.UpdateProfileParameters(this.Model);
            }
        }

        protected virtual void ParametersWritten()
        {
        }

        protected virtual void ParametersWriting()
        {
        }

        public virtual void ParametersWritingError()
        {
        }

        protected virtual bool InitializeCommandCanExecute(object arg)
        {
            return true;
        }

        protected virtual bool DeinitializeCommandCanExecute(object arg)
        {
            return true;
        }

        /// <summary>
        /// Enabled whenever rows are pending and no write is running, regardless of connection
        /// state.
        /// </summary>
        private bool CancelParametersCommandCanExecute(object obj)
        {
            return !this.IsBusy && this.Model != null && _changesDictionary?.Count > 0;
        }

        /// <summary>
        /// Restores the snapshot and then starts a new session on the restored values, so further
        /// edits compare against them. A failure is logged and shown for three seconds. The step is
        /// always re-enabled.
        /// </summary>
        protected virtual async void CancelParametersCommandExecute(object obj)
        {
            ProgressDialogController progress = null;
            try
            {
                this.IsEnabled = false;
                Thread.Sleep(500);
                this.ParametersCancelling();
                this.CancelEdit();
                this.BeginEdit();
                this.OnPropertyChanged(string.Empty);
                this.ParametersCancelled();

            }
            catch (Exception ex)
            {
                this.LogService.WriteErrorLog(ex);

                progress = await this.NotificationService.ShowProgress(Strings.UnableToCancel, Strings.Installation);
                Thread.Sleep(3000);
            }
            finally
            {
                this.IsEnabled = true;

                if (progress != null)
                {
                    this.NotificationService.CloseProgress(progress);
                }
            }
        }

        private bool ShowViewChangesCommandCanExecute(object obj)
        {
            return !this.IsBusy && this.Model != null && _changesDictionary?.Count > 0;
        }

        /// <summary>
        /// Opens the changes dialog modally over an overlay; the dialog binds to Changes through
        /// this object. Exceptions are swallowed.
        /// </summary>
        protected virtual void ShowViewChangesCommandExecute(object obj)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    AppView.ShowOverlay();
                    var window = new EcuParameterChangesView { DataContext = this, Owner = Application.Current.MainWindow };
                  
                    window.ShowDialog();
                    AppView.HideOverlay();
                    
                }
                catch (Exception)
                {
                }
            });
        }

        /// <summary>
        /// Needs expert mode and an ECU function version of at least 5.
        /// </summary>
        private bool ShowMMSettingsCommandCanExecute(object obj)
        {
            return AppView.Instance.IsExpertMode && EcuControlService.GetFunctionVersion() >= 5;
        }

        /// <summary>
        /// The layout is chosen by the runtime type name. AdaptationViewModel passes the positive
        /// values of its command 0x13 parameters as rows. LineCalibrationViewModel shows the other
        /// section. Any other type opens nothing. Dispatcher.Invoke returns only after the dialog
        /// closes, so OnInitialize then reloads the step with any settings that changed.
        /// </summary>
        protected virtual void ShowMMSettingsCommandExecute(object obj)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    ModelMapSettingsView window = null;
                    if (this.GetType().Name == "AdaptationViewModel")
                    {
                        var rows = new List<long>();
                        foreach (var param in Model)
                        {
                            if (param.Command == 0x13 && param.Value > 0)
                            {
                                rows.Add(param.Value);
                            }
                        }
                        window = new ModelMapSettingsView(Visibility.Visible, Visibility.Collapsed, rows);
                    }
                    else if(this.GetType().Name == "LineCalibrationViewModel")
                    {
                        window = new ModelMapSettingsView(Visibility.Collapsed, Visibility.Visible, null);
                    }

                    if (window != null)
                    {
                        AppView.Instance.IsDialogClosed = false;
                        AppView.ShowOverlay();
                        window.Owner = Application.Current.MainWindow;
                        window.ShowDialog();
                        AppView.Instance.IsDialogClosed = true;
                        AppView.HideOverlay();
                    }
                }
                catch (Exception)
                {
                }
            });
            OnInitialize();
        }

        protected virtual void ParametersCancelled()
        {
        }

        protected virtual void ParametersCancelling()
        {
        }

        /// <summary>
        /// Unsubscribes before subscribing so that repeated initialization, such as after each
        /// profile change, does not register the handlers twice. If reading the setting fails,
        /// AutoSave keeps its previous value. On failure the step stays disabled and a message is
        /// shown. Bindings are refreshed in every case.
        /// </summary>
        private void InitializeCommandExecute(object obj)
        {
            try
            {
                EventAggregator.GetEvent<EcuConnectedEvent>().Unsubscribe(EcuConnectedEventFired);

                EventAggregator.GetEvent<EcuDisconnecedEvent>().Unsubscribe(EcuDisconnectedEventFired);

                EventAggregator.GetEvent<EcuConnectedEvent>().Subscribe(EcuConnectedEventFired, true);
                EventAggregator.GetEvent<EcuDisconnecedEvent>().Subscribe(EcuDisconnectedEventFired, true);

                try
                {
                    AutoSave = CustomSettings.GetValue("save_with_enter", true);
                }
                catch (Exception)
                {
                }
                
                base.OnInitialize();
                this.OnInitialize();
                this.IsEnabled = true;
            }
            catch (Exception ex)
            {
                this.IsEnabled = false;

                this.LogService.WriteErrorLog(ex);

                this.NotificationService.ShowMessage(Strings.UnableToInitializeView);
            }
            finally
            {
                this.OnPropertyChanged(string.Empty);
            }
        }

        /// <summary>
        /// If a write is still possible, the user is asked whether to save. When the ECU cannot be
        /// queried, the answer defaults to Affirmative and the write runs, reaching its
        /// connection-lost notice. IsAskedToSave is set for the duration of the write or cancel.
        /// Only the connected event is unsubscribed here; the disconnected handler stays
        /// registered.
        /// </summary>
        private async void DeinitializeCommandExecute(object obj)
        {
            try
            {
                this.OnDeInitialize();
                EventAggregator.GetEvent<EcuConnectedEvent>().Unsubscribe(EcuConnectedEventFired);

                if (this.WriteParametersCommand.CanExecute(null))
                {
                    IsAskedToSave = true;
                    var result = MessageDialogResult.Affirmative;
                    if (this.EcuControlService.CanQuery)
                    {
                    result = await this.NotificationService.ShowAskMessage(Strings.SaveChangesQuestion, Strings.SaveChanges, MessageDialogStyle.AffirmativeAndNegative);
                    }
                    if (result == MessageDialogResult.Affirmative)
                    {
                        var asyncCommand = this.WriteParametersCommand as AsyncCommand;
                        if (asyncCommand != null)
                        {
                            asyncCommand.ExecuteSync(null);
                        }
                    }
                    else
                    {
                        var asyncCommand = this.CancelParametersCommand as AsyncCommand;
                        if (asyncCommand != null)
                        {
                            asyncCommand.ExecuteSync(null);
                        }
                    }

                    IsAskedToSave = false;
                }
                this.OnDeinitialize();
            }
            catch (Exception ex)
            {
                this.LogService.WriteErrorLog(ex);
            }
        }
    }
}
