/*
 * Serves as the shared base for the diagnostic screens. It shows live ECU parameters as widgets,
 * switches gas injectors and the working mode, and keeps widget order and visibility in "ws.xml".
 * The first instance builds the static widget, injector-button and correction collections and the
 * static commands, and every later instance reuses them; each instance gets its own filtered,
 * Order-sorted view over the shared widgets. A DiagnosticEvent refreshes every widget, recomputes
 * the correction total and then calls the subclass hook OnDiagnosticElapsed. Widget layout runs
 * through SetDiagnosticFilter, then LoadWidgets, then SaveWidgets, and static flags decide which
 * group of saved records is read or written. Injector and mode commands block while polling for
 * gas injector values, then check readings against ECU thresholds and flag errors that clear after
 * ten seconds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using Aura.Comm.Models;
using Aura.Comm.Models.ECU;
using Aura.Comm.ViewModels;
using Aura.Core;
using Aura.Core.Common;
using Aura.Core.Common.Interfaces;
using Aura.Core.Events;
using Aura.Core.Extensions;
using Aura.Core.MVVM;
using Aura.Core.Services;
using Aura.Core.Models;
using Aura.Diagnostic.Resources;

using Microsoft.Practices.Prism.Events;
using CommonServiceLocator;

namespace Aura.Diagnostic.ViewModels
{
    /// <summary>
    /// Subclasses supply OnDiagnosticElapsed and choose their widgets through SetDiagnosticFilter;
    /// all instances share the static collections, commands and flags below.
    /// </summary>
    public abstract class DiagnosticBaseViewModel : AuraViewModel
    {
        #region Fields
        /// <summary>
        /// Upper bound for per-injector buttons; the constructor creates buttons 1 to 8 plus the
        /// "*" button at index 0, so nine buttons exist in total.
        /// </summary>
        private const int MaxInjectorCount = 8;
        /// <summary>
        /// Shared injector count, read from the "valve_quantity" parameter by
        /// UpdateInjectorsControls; 4 is only the value before the first update.
        /// </summary>
        private static long _injectorsCount = 4;
        /// <summary>
        /// When DiagnosticIsLoaded is set, LoadWidgets and SaveWidgetSettings use the
        /// "DiagnosticViewModel" record group no matter which subclass calls them, and that check
        /// comes before AutoCalibrationIsLoaded.
        /// </summary>
        public static bool AutoCalibrationIsLoaded = false;
        public static bool DiagnosticIsLoaded = false;
        // ReSharper disable once InconsistentNaming
        public static bool InjectorsIsDirty = true;
        public static bool IsAskedToSave = false;
        /// <summary>
        /// One view source per instance over the shared widget collection, so each screen filters
        /// and sorts the same widgets in its own way.
        /// </summary>
        private readonly CollectionViewSource _collectionViewSource;

        /// <summary>
        /// Serializes the rebuild of WidgetSettings in SetDiagnosticFilter and LoadWidgets; it is
        /// an instance field, so it only blocks calls on the same instance.
        /// </summary>
        private readonly object _lockObject = new object();
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Each command is created by whichever instance is constructed first, so its delegates
        /// stay bound to that first instance's methods and fields for all later instances.
        /// </summary>
        private static AsyncCommand _switchModeCommand;
        private static AsyncCommand _switchInjectorCommand;
        private static AsyncCommand _switchInjectorSequence;
        private static AsyncCommand _stopInjectorSequenceCommand;
        private static DelegateCommand _menuItemClickCommand;

        /// <summary>
        /// Shared by every instance; filled once in the constructor and read through
        /// DiagnosticViewModels.
        /// </summary>
        private static ThreadSafeObservableCollection<ParameterViewModel> _diagnosticViewModels;
        private static ThreadSafeObservableCollection<InjectorButtonViewModel> _injectorButtonViewModels;
        /// <summary>
        /// Holds one view model per correction parameter plus a synthetic "total" row whose value
        /// UpdateCorrectionsData fills in.
        /// </summary>
        private static ObservableCollection<CorrectionParamViewModel> _correctionParameterVieModels;
        /// <summary>
        /// Per-instance list of widget keys with their order, visibility and type tag; FilterKeys
        /// reads it, so it decides which widgets this instance's view shows.
        /// </summary>
        public ThreadSafeObservableCollection<WidgetSetting> WidgetSettings;
        /// <summary>
        /// Snapshots of the widget settings last used by the diagnostic and auto-calibration
        /// screens; SaveWidgetSettings writes these instead of WidgetSettings when the matching
        /// static flag is set.
        /// </summary>
        public static ThreadSafeObservableCollection<WidgetSetting> DiagnosticWidgets;
        public static ThreadSafeObservableCollection<WidgetSetting> AutoCalibrationWidgets;
        private double _mainWidgetsHeight = 100;
        #endregion Fields

        #region Constructors
        protected DiagnosticBaseViewModel()
        {
            // The services are resolved from the service locator, so they must be registered
            // before the first subclass is constructed.
            DiagnosticService = ServiceLocator.Current.GetInstance<IDiagnosticService>();
            EcuParameterService = ServiceLocator.Current.GetInstance<IEcuParameterService>();
            EcuControlService = ServiceLocator.Current.GetInstance<IEcuControlService>();
            _notificationService = ServiceLocator.Current.GetInstance<INotificationService>();

            // Each instance takes its own list of correction parameters without the "voltage" key;
            // UpdateCorrectionsData sums these for the total.
            CorrectionParameters = EcuParameterService.GetCommandParameters(EcuCommand.GetCorrectionParams).Where(x => x.Key != "voltage").ToList();

            // Built only once; button 0 ("*") acts on all injectors and buttons 1 to 8 act on one
            // injector each.
            if (_injectorButtonViewModels == null)
            {
                _injectorButtonViewModels = new ThreadSafeObservableCollection<InjectorButtonViewModel>{new InjectorButtonViewModel(0, "*")};
                for (var number = 1; number <= MaxInjectorCount; number++)
                    _injectorButtonViewModels.Add(new InjectorButtonViewModel(number, number.ToString()));
            }

            if (_correctionParameterVieModels == null)
            {
                // Any exception while building the correction rows is swallowed, which can leave
                // the shared collection partly filled or empty.
                _correctionParameterVieModels = new ThreadSafeObservableCollection<CorrectionParamViewModel>();
                try
                {
                    List<IEcuParameter> CorrectionModel = EcuParameterService.GetCommandParameters(EcuCommand.GetCorrectionParams).Where(x => x.Key != "voltage").ToList();
                    // Synthetic row that no ECU command fills; UpdateCorrectionsData looks it up
                    // by the key "total" and writes the summed corrections into it.
                    IEcuParameter ParameterTotal = new EcuParameter { Id = -104, Key = "total", Title = "text.total", StringFormat = null, Divider = 10, Icon = "appbar_correction_icon" };
                    CorrectionModel.Add(ParameterTotal);
                    foreach (var item in CorrectionModel)
                    {
                       CorrectionParamViewModel parameter = new CorrectionParamViewModel(item);
                        _correctionParameterVieModels.Add(parameter);
                    }
                }
                catch (Exception)
                {
                }
            }

            // The widget set is built only once; later instances skip this block and reuse the
            // same widget objects, so visibility or value changes show on every screen.
            if (_diagnosticViewModels == null)
            {
                _diagnosticViewModels = new ThreadSafeObservableCollection<ParameterViewModel>();

                #region Indicators

                // The parameter Type picks the widget kind: 1 gives a classic gauge, 2 a fuel
                // injector, 3 a gas injector, and any other value a digital gauge.
                foreach (var diagnosticParameter in DiagnosticService.DiagnosticParameters)
                {
                    if (diagnosticParameter.Type == 1)
                    {
                        var vm = new ClassicGaugeViewModel(diagnosticParameter);
                        _diagnosticViewModels.Add(vm);
                    }
                    else if (diagnosticParameter.Type == 2)
                    {
                        var vm = new FuelInjectorViewModel(diagnosticParameter);
                        _diagnosticViewModels.Add(vm);
                    }
                    else if (diagnosticParameter.Type == 3)
                    {
                        // gasCount is the number of gas injector widgets already added, so the
                        // first gas injector becomes the Parent of button 1, the second of button
                        // 2, and so on; a ninth type-3 parameter would index past the nine buttons
                        // and throw.
                        var gasCount = _diagnosticViewModels.Count(x => x is GasInjectorViewModel);
                        var vm = new GasInjectorViewModel(diagnosticParameter);
                        _injectorButtonViewModels[gasCount + 1].Parent = vm;
                        _diagnosticViewModels.Add(vm);
                    }
                    else
                    {
                        var vm = new DigitalGaugeViewModel(diagnosticParameter);
                        _diagnosticViewModels.Add(vm);
                    }
                }
                #endregion

                #region Fakes

                #region GASMS
                // The widgets below have negative ids and read their values from delegates over
                // other widgets or from this instance, not from a single ECU parameter.
                var gasAverage = FakeParameterViewModel.Create(
                                       -98,
                                       "gasavg",
                                       "label.gasms",
                                       "appbar_timer_forward",
                                       "N2",
                                       Strings.GasavgTooltip,
                                       () => CountGasAverage()
                                   );                
                // The gas average shows a partial highlight whenever any gas injector widget is
                // partially highlighted; the fuel average below does the same for fuel injectors.
                gasAverage.PartialHighlight = () =>
                    _diagnosticViewModels.OfType<GasInjectorViewModel>().Any(x => x.IsPartialHighlight);
                _diagnosticViewModels.Add(gasAverage);
                #endregion

                #region FUELMS
                var fuelAverage = FakeParameterViewModel.Create(
                                       -99,
                                       "fuelavg",
                                       "label.fuelms",
                                       "appbar_timer_forward",
                                       "N2",
                                       Strings.FuelavgTooltip,
                                       () => CountPetrolAverage()
                                   );
                fuelAverage.PartialHighlight = () =>
                    _diagnosticViewModels.OfType<FuelInjectorViewModel>().Any(x => x.IsPartialHighlight);
                _diagnosticViewModels.Add(fuelAverage);
                #endregion

                #region DiffPress

                // The value is read through DiffPress, the vaporizer pressure minus the collector
                // pressure.
                var diffPressFake = FakeParameterViewModel.Create(
                                       -100,
                                       "diffpress",
                                       "label.diffpress",
                                       "pressure_icon",
                                       "N2",
                                       Strings.DiffPressTooltip,
                                       () => DiffPress
                                   );

                _diagnosticViewModels.Add(diffPressFake);
                #endregion   

 
                #region Injectortiming
                // Receives this instance, so the widget works against the constructing instance;
                // the same holds for the control, correction and all-parameters widgets below.
                var injectorTimingFake = new InjectorTimingParameterViewModel(

                    new EcuParameter
                    {
                        Id = -101,
                        Key = "injectortiming",
                        Title = "label.fuelms",
                        StringFormat = "N2",
                        Icon = "appbar_timer_forward"
                    },
                    this)
                {
                    PartialHighlight = () =>
                    _diagnosticViewModels.OfType<FuelInjectorViewModel>().Any(x => x.IsPartialHighlight)
                };
                _diagnosticViewModels.Add(injectorTimingFake);
                _diagnosticViewModels.Add(
                    new InjectorControlParameterViewModel(
                        new EcuParameter
                            {
                                Id = -102,
                                Key = "injectorcontrol",
                                Title = "label.allonoff",
                                Tooltip = Strings.InjectorControlTooltip
                            },
                        this));
                _diagnosticViewModels.Add(
                    new CorrectionParameterViewModel(
                        new EcuParameter
                            {
                                Id = -103,
                                Key = "correction",
                                Title = "label.ucorrection",
                                Tooltip = Strings.CorrectionWidgetTooltip
                            },
                        this));

                _diagnosticViewModels.Add(
                    new AllParametersViewModel(
                        new EcuParameter
                        {
                            Id = -104,
                            Key = "allparameters",
                            Title = "label.allinone",
                            StringFormat = "none",
                            Tooltip = Strings.AllParametersTooltip
                        },
                        this));
                #endregion


                #region InjectorCheck
                var injectorCheckFake = FakeParameterViewModel.Create(
                    -97,
                    "injectorcheck",
                    "title.injectorcheck",
                    "appbar_timer_forward",
                    "",
                    "");
                // The injector-check widget gets a fixed range of 2 to 5 on its model.
                injectorCheckFake.Model.Maximum = 5;
                injectorCheckFake.Model.Minimum = 2;
                _diagnosticViewModels.Add(injectorCheckFake);
                #endregion
                #endregion

                #region Gastank level

                    // A local gas tank level widget is added only when the diagnostic service did
                    // not already supply a parameter with the key "gastank_level".
                    var vModel = DiagnosticViewModels.Find("gastank_level");
                    if (vModel == null)
                    {
                        vModel = new DigitalGaugeViewModel(new EcuParameter
                        {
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
                    _diagnosticViewModels.Add(vModel);
                    }
                #endregion

            }

            // Each command is created only when no earlier instance created it, since the fields
            // are static.
            if (_switchModeCommand == null)
                _switchModeCommand = new AsyncCommand(SwitchModeCommandExecute, SwitchModeCommandCanExecute);


            if (_switchInjectorCommand == null)
                _switchInjectorCommand = new AsyncCommand(SwitchInjectorCommandExecute, SwitchInjectorCommandCanExecute);

            if (_switchInjectorSequence == null)
                _switchInjectorSequence = new AsyncCommand(SwitchInjectorSequenceExecute, SwitchInjectorSequenceCanExecute);

            if (_menuItemClickCommand == null)
                _menuItemClickCommand = new DelegateCommand(MenuItemClickCommandExecute, MenuItemClickCanExecute);

            if (_stopInjectorSequenceCommand == null)
                _stopInjectorSequenceCommand = new AsyncCommand(StopInjectorSequenceCommandExecute, StopInjectorSequenceCommandCanExecute);

            _eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
            // DiagnosticViewModel subscribes to the diagnostic event only once across the
            // application, guarded by AppView.IsSubscribed, while every other subclass subscribes
            // on each construction.
            if (this is DiagnosticViewModel)
            {
                if (!AppView.IsSubscribed)
                {
                    AppView.IsSubscribed = true;
                    // The true argument asks Prism to hold a strong reference to the handler, so
                    // the subscription keeps this instance alive.
                    _eventAggregator.GetEvent<DiagnosticEvent>().Subscribe(DiagnosticEventFired, true);
                }
            }
            else
            {
                _eventAggregator.GetEvent<DiagnosticEvent>().Subscribe(DiagnosticEventFired, true);
            }
            // ECU connection only marks the injectors dirty; the controls are rebuilt on the next
            // OnInitialize.
            _eventAggregator.GetEvent<EcuConnectedEvent>().Subscribe(EcuConnected, true);

            // The filter and sort are attached here; the view only shows widgets once
            // WidgetSettings is filled, because FilterParameters hides everything while FilterKeys
            // is empty.
            _collectionViewSource = new CollectionViewSource { Source = DiagnosticViewModels };
            DiagnosticCollectionView.Filter = FilterParameters;

            DiagnosticCollectionView.SortDescriptions.Add(new SortDescription("Order", ListSortDirection.Ascending));
            // PultWidgetInfo is static, so it is created once from the mode current at that time
            // and then updated on each diagnostic event.
            if(PultWidgetInfo == null)
                PultWidgetInfo = new PultWidgetInfo(Mode);
        }
      
      /// <summary>
      /// Averages the visible fuel injector widgets with a positive value; for visible values 3, 0
      /// and 5 the zero is dropped and the result is (3 + 5) / 2 = 4, and with no such widget it
      /// returns 0.
      /// </summary>
      private decimal CountPetrolAverage()
       {
            decimal average = 0;
            List<FuelInjectorViewModel> models = _diagnosticViewModels.OfType<FuelInjectorViewModel>().ToList().FindAll(x => { return x.Visibility == Visibility.Visible && x.Value > 0; });
           
            if (models.Count > 0)
            {
                foreach (var item in models)
                {
                    average += item.Value;
                }
                average = average / models.Count;
            }
            
            return average;
       }
        
        /// <summary>
        /// Same rule for gas injector widgets: only visible ones with a positive value count, and
        /// the result is 0 when none qualify.
        /// </summary>
        private decimal CountGasAverage()
        {
            decimal average = 0;
            List<GasInjectorViewModel> models = _diagnosticViewModels.OfType<GasInjectorViewModel>().ToList().FindAll(x => { return x.Visibility == Visibility.Visible && x.Value > 0; });
            
            if (models.Count > 0)
            {
                foreach (var item in models)
                {
                    average += item.Value;
                }
                average = average / models.Count;
            }
            
            return average;
        }

        #region FilterParameters
        /// <summary>
        /// Handler for EcuConnectedEvent; it defers the rebuild of the injector controls to the
        /// next OnInitialize.
        /// </summary>
        void EcuConnected(object obj)
        {
            InjectorCountChanged();
        }

        /// <summary>
        /// Merges the current visibility and order of the widgets into "ws.xml"; any exception is
        /// shown to the user in a message box rather than thrown.
        /// </summary>
        private void SaveWidgetSettings(string typeName = null)
        {
            try
            {
                if (WidgetSettings != null)
                {
                    ThreadSafeObservableCollection<WidgetSetting> collection = null;
                    // Every branch assigns typeName and collection, so the static flags, not the
                    // argument, decide which record group is written.
                    if (DiagnosticIsLoaded)
                    {
                        typeName = "DiagnosticViewModel";
                        collection = DiagnosticWidgets;
                    }
                    else if (AutoCalibrationIsLoaded)
                    {
                        typeName = "AutoCalibrationStepViewModel";
                        collection = AutoCalibrationWidgets;
                    }
                    else
                    {
                        typeName = null;
                        collection = WidgetSettings;
                    }
                    // A missing or unreadable file gives null here, which leads to the else branch
                    // that writes the collection itself as the new file.
                    var savedWidgetSettingses = (ThreadSafeObservableCollection<WidgetSetting>)Serializer.DeserializeObjectFromFile(typeof(ThreadSafeObservableCollection<WidgetSetting>), "ws.xml");
                    if (savedWidgetSettingses != null)
                    {
                        // If the chosen static collection is null while the file exists, this loop
                        // throws and the catch shows the error.
                        foreach (var widgetSetting in collection)
                        {
                            var currentViewModel =
                                DiagnosticViewModels.Find(widgetSetting.Key);
                            if (currentViewModel != null)
                            {
                                // Records are matched on both Type and Key, so diagnostic,
                                // auto-calibration and untyped entries for the same widget key
                                // live side by side in the file.
                                var loadedSettings = savedWidgetSettingses.FirstOrDefault(x => x.Type == typeName && x.Key == widgetSetting.Key);
                                if (loadedSettings == null)
                                {
                                    savedWidgetSettingses.Add(
                                        new WidgetSetting
                                        {
                                            Type = typeName,
                                            IsVisible = currentViewModel.IsVisible,
                                            Key = currentViewModel.Key,
                                            Order = currentViewModel.Order
                                        });
                                }
                                else
                                {
                                    // The old record is removed and a new one appended, which
                                    // moves the updated entry to the end of the file list.
                                    savedWidgetSettingses.Remove(loadedSettings);
                                    savedWidgetSettingses.Add(
                                        new WidgetSetting
                                        {
                                            Type = typeName,
                                            IsVisible = currentViewModel.IsVisible,
                                            Key = currentViewModel.Key,
                                            Order = currentViewModel.Order
                                        });
                                }
                            }
                        }
                        
                    }
                    else
                    {
                        // With no saved file, the instance's own settings stand in for a missing
                        // static collection and are updated in place from the widgets.
                        if (collection == null)
                        {
                            collection = WidgetSettings;
                        }

                        // ReSharper disable once LoopCanBeConvertedToQuery
                        foreach (var settings in collection)
                        {
                            var model = DiagnosticViewModels.Find(settings.Key);

                            if (model != null)
                            {
                                settings.IsVisible = model.IsVisible;
                                settings.Order = model.Order;
                            }
                        }

                        savedWidgetSettingses = collection;
                    }

                    // The whole merged list is written back, including records of the other groups
                    // that were read from the file.
                    Serializer.SerializeObjectToFile(savedWidgetSettingses, "ws.xml");
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// An empty key list hides every widget, and gas and fuel injector widgets never pass this
        /// filter; other widgets show only when their key is in WidgetSettings.
        /// </summary>
        private bool FilterParameters(object x)
        {
            if (!FilterKeys.Any())
                return false;
            if (x is FuelInjectorViewModel || x is GasInjectorViewModel)
                return false;
            return FilterKeys.Contains(((ParameterViewModel)x).Key);
        }

        /// <summary>
        /// Refreshes the widgets after each diagnostic poll when success is true; otherwise it
        /// zeroes the values and deactivates every button.
        /// </summary>
        private void DiagnosticEventFired(bool success)
        {
            try
            {
                if (success)
                {
                    #region Indicators

                    // The shared widgets are refreshed before the correction total is summed, so
                    // the total uses the values from this poll.
                    DiagnosticViewModels.ForEach(x => x.Refresh());
                    _correctionParameterVieModels.ForEach(x => x.Refresh());
                    UpdateCorrectionsData();

                    InjectorButtons.ForEach(x => x.Refresh());
                    if (InjectorButtons.Any())
                        InjectorButtons[0].IsActive = InjectorButtons.Any(x => x.Index > 0 && x.IsActive);
                    // In scope mode only DiagnosticViewModel instances run the subclass hook; in
                    // other modes every subscribed instance does.
                    if (AppView.IsScopeMode)
                    {
                        if (this is DiagnosticViewModel)
                            OnDiagnosticElapsed();

                    }
                    else
                        OnDiagnosticElapsed();

                    #endregion
                }
                else
                {
                    DiagnosticViewModels.ForEach(x => x.Value = 0);
                    CorrectionParametersViewModel.ForEach(x => x.Value = 0);
                    InjectorButtons.ForEach(x => x.IsActive = false);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so one failing widget stops the refresh
                // of the ones after it for this poll but does not end the subscription.
                LogService.WriteErrorLog(ex);
            }
            finally
            {
                // The finally block runs even after a failure, so the mode texts and the static
                // PultWidgetInfo are updated on every event.
                OnPropertyChanged(() => WorkingMode);
                OnPropertyChanged(() => Mode);
                PultWidgetInfo.Update(Mode);
            }
        }

        /// <summary>
        /// Sums ValueDivided over this instance's correction parameters and writes the sum into the
        /// "total" row; for corrections of 1.5, -0.5 and 2.0 the total becomes 3.0, and any error
        /// is swallowed.
        /// </summary>
        private void UpdateCorrectionsData()
        {
            try
            {
                if (CorrectionParameters != null)
                {
                    decimal total = 0;
                    foreach (var paramter in CorrectionParameters)
                        total += paramter.ValueDivided;
                    var vm = CorrectionParametersViewModel.Find("total");
                    if (vm != null)
                    {
                        vm.Value = total;
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
        #endregion

        #region Methods

        /// <summary>
        ///     Sets Filter for Diagnostic Views.
        /// </summary>
        /// <param name="filter">Filters for View to display.</param>
        protected void SetDiagnosticFilter(params string[] filter)
        {
            // A null filter leaves the current WidgetSettings untouched.
            if (filter != null)
                lock (_lockObject)
                {
                    // WidgetSettings is rebuilt from scratch, and each key's Order is its position
                    // in the filter, so ("rpm", "tempvap") gives orders 0 and 1.
                    WidgetSettings = new ThreadSafeObservableCollection<WidgetSetting>();
                    var index = 0;
                    var regSettings = (ThreadSafeObservableCollection<WidgetSetting>)Serializer.DeserializeObjectFromFile(typeof(ThreadSafeObservableCollection<WidgetSetting>), "ws.xml");

                    // ReSharper disable once LoopCanBeConvertedToQuery
                    
                    string viewModelType = GetType().Name;
                    
                    foreach (var str in filter)
                    {
                        ParameterViewModel item = DiagnosticViewModels.FirstOrDefault(x => x.Key == str);
                        // Only the AutoCalibrationStepViewModel and DiagnosticViewModel subclasses
                        // tag their settings with their type name; other subclasses use null,
                        // which matches the untyped group that LoadWidgets reads.
                        if (GetType().Name != "AutoCalibrationStepViewModel" && GetType().Name != "DiagnosticViewModel")
                            viewModelType= null;
                        // A key that has a widget keeps that widget's current visibility; a key
                        // with no widget yet starts visible.
                        if (item != null)
                        {
                            WidgetSettings.Add(new WidgetSetting
                            {
                                Type = viewModelType,
                                IsVisible = item.IsVisible,
                                Key = str,
                                Order = index
                            });
                        }
                        else
                            WidgetSettings.Add(new WidgetSetting
                            {
                                Type = viewModelType,
                                IsVisible = true,
                                Key = str,
                                Order = index
                            });
                        index++;
                    }
                }
        }

        /// <summary>
        /// Rebuilds the injector controls only when they are marked dirty; a failure is logged and
        /// not rethrown.
        /// </summary>
        protected void OnInitialize()
        {
            try
            {
                try
                {
                    if (InjectorsIsDirty)
                    {
                        // The flag is cleared before the rebuild, so a failed rebuild is not
                        // retried until something marks the injectors dirty again.
                        InjectorsIsDirty = false;
                        UpdateInjectorsControls();
                    }
                }
                catch (Exception e)
                {
                    LogService.WriteErrorLog(new Exception("Failed to get injector count", e));
                }
            }
            catch (Exception e)
            {
                throw new Exception("Failed to initialize diagnostic monitoring", e);
            }
        }

        /// <summary>
        ///     Getting Injector Count value From ECU
        /// </summary>
        public void UpdateInjectorsControls(bool getFromDevice=false)
        {
            // Starts from the cached value of "valve_quantity" and reads it from the device only
            // when getFromDevice is true and the ECU can be queried.
            var injectorCountParameter = EcuParameterService["valve_quantity"];
            _injectorsCount = injectorCountParameter.Value;
            if (getFromDevice && EcuControlService.CanQuery)
            {
                EcuControlService.GetParameters(
                    0x8,
                    new List<IEcuParameter> { injectorCountParameter }
                        );
                _injectorsCount = injectorCountParameter.Value;
            }
            // All buttons are hidden first, so a smaller injector count also hides the buttons
            // beyond it.
            InjectorButtons.ForEach(x => x.Visibility = Visibility.Collapsed);

            // Shows the "*" button plus one button per injector. Gas and fuel widgets with a lower
            // index stay visible and the rest are hidden.
            InjectorButtons.Take((int)InjectorCount + 1).ForEach(x => x.Visibility = Visibility.Visible);
            // Counts the visible per-injector buttons; Take caps the visible buttons at nine, so
            // this count is at most 8.
            var gasInjectorsCount = InjectorButtons.Count(x => x.Index > 0 && x.Visibility == Visibility.Visible);
            if (gasInjectorsCount > 0)
                for (var i = 0; i < InjectorButtons.Count - 1; i++)
                {
                    if (i < gasInjectorsCount)
                    {
                        DiagnosticViewModels.OfType<GasInjectorViewModel>().Skip(i).Take(1).ForEach(x => x.Visibility = Visibility.Visible);
                        DiagnosticViewModels.OfType<FuelInjectorViewModel>().Skip(i).Take(1).ForEach(x => x.Visibility = Visibility.Visible);
                    }
                    else
                    {
                        DiagnosticViewModels.OfType<GasInjectorViewModel>().Skip(i).Take(1).ForEach(x => x.Visibility = Visibility.Collapsed);
                        DiagnosticViewModels.OfType<FuelInjectorViewModel>().Skip(i).Take(1).ForEach(x => x.Visibility = Visibility.Collapsed);
                    }
                }               
        }

        /// <summary>
        ///     Updating indicators.
        /// </summary>
        public void LoadWidgets(ThreadSafeObservableCollection<WidgetSetting> diagnosticWidgets = null)
        {
            // Applies saved order and visibility from "ws.xml" to the widgets; errors are logged,
            // and the outer catch swallows anything else.
            try
            {
                try
                {
                    lock (_lockObject)
                    {

                        // Every widget's Order is set to -1 to mark it as not placed, so widgets
                        // that get no setting below are appended at the end.
                        DiagnosticViewModels.OfTypeWidget().ForEach(x => { x.Order = -1; });
                        var savedWidgetSettingses = (ThreadSafeObservableCollection<WidgetSetting>)Serializer.DeserializeObjectFromFile(typeof(ThreadSafeObservableCollection<WidgetSetting>), "ws.xml");

                        if (savedWidgetSettingses != null)
                        {
                            // The record group is chosen by the runtime type name unless
                            // DiagnosticIsLoaded forces the diagnostic group, in which case the
                            // argument is also stored as DiagnosticWidgets.
                            string viewModeType = this.GetType().Name;

                            if (DiagnosticIsLoaded)
                            {
                                viewModeType = "DiagnosticViewModel";
                                DiagnosticWidgets = diagnosticWidgets;
                            }

                            var collection = new ThreadSafeObservableCollection<WidgetSetting>();

                            // Only saved records whose Type matches this group are kept;
                            // subclasses other than the two named ones read the records with a
                            // null Type.
                            foreach (var item in savedWidgetSettingses)
                            {
                                if (viewModeType == "AutoCalibrationStepViewModel")
                                {
                                    if (item.Type != null && item.Type == "AutoCalibrationStepViewModel")
                                    {
                                        collection.Add(item);
                                    }
                                }
                                else if (viewModeType == "DiagnosticViewModel")
                                {
                                    if (item.Type != null && item.Type == "DiagnosticViewModel")
                                    {
                                        collection.Add(item);
                                    }
                                }
                                else
                                {
                                    if (item.Type == null)
                                    {
                                        collection.Add(item);
                                    }
                                }
                            }
                            // Saved records replace the current settings only when they hold the
                            // same number of keys and the same key set; otherwise the saved group
                            // is removed from the file and WidgetSettings keeps the filter
                            // defaults.
                            if (collection.Count > 0)
                            {
                                if (WidgetSettings != null)
                                {
                                    if (ArePermutations(WidgetSettings, collection))  // если список виджетов той же длины, что и исходный, то хватит запоминать порядок виджетов, не нужно дублирование параметров
                                        WidgetSettings = collection;
                                    else
                                    {
                                        // если список виджетов другой длины, то создается новый файл виджетов с учетом этого. Код ниже рбивает сохраненные зачение с исходными, так как у них разные размеры
                                        foreach (var item in collection)
                                            savedWidgetSettingses.Remove(item);

                                        Serializer.SerializeObjectToFile(savedWidgetSettingses, "ws.xml");
                                    }
                                }
                                else
                                    WidgetSettings = collection;
                            }
                            else if (WidgetSettings != null && WidgetSettings.Count > 0)
                            {
                                WidgetSettings.ForEach(x => x.IsVisible = true);
                            }
                        }

                        // ReSharper disable once LoopCanBeConvertedToQuery
                        if (WidgetSettings != null)
                            foreach (var widgetSetting in WidgetSettings)
                            {
                                // Each setting is copied onto the widget with the same key; keys
                                // without a widget are ignored, and those widgets keep Order -1.
                                var widget = DiagnosticViewModels.FirstOrDefault(x => x.Key == widgetSetting.Key);
                                if (widget != null)
                                {
                                    widget.Order = widgetSetting.Order;
                                    widget.IsVisible = widgetSetting.IsVisible;
                                }
                            }

                        try
                        {
                            // Object.ToString returns the full type name unless overridden, so
                            // this runs only for the auto-calibration step: it shows the first
                            // classic gauge and keeps the settings as AutoCalibrationWidgets, and
                            // a missing gauge throws into the empty catch.
                            if (ToString() == "Aura.Installation.ViewModels.Steps.AutoCalibrationStepViewModel")
                            {
                                DiagnosticViewModels.OfType<ClassicGaugeViewModel>().FirstOrDefault().IsVisible = true;
                                AutoCalibrationWidgets = WidgetSettings;
                            }
                            if (DiagnosticIsLoaded)
                                DiagnosticWidgets = diagnosticWidgets ?? WidgetSettings;
                        }
                        catch { }

                        // Unplaced widgets are numbered after the highest placed Order; with
                        // orders 0 to 5 placed, two unplaced widgets get 6 and 7, and with none
                        // placed the maximum is -1, so numbering starts at 0.
                        int viewIndex = DiagnosticViewModels.OfTypeWidget().Max(x => x.Order);

                        foreach (var parameterViewModel in DiagnosticViewModels.OfTypeWidget().Where(x => x.Order == -1))
                        {
                            viewIndex++;
                            parameterViewModel.Order = viewIndex;
                        }

                        // The collection view has to be refreshed on the UI thread; off that
                        // thread, the refresh is dispatched synchronously while the lock is still
                        // held.
                        if (!Application.Current.Dispatcher.CheckAccess())
                            Application.Current.Dispatcher.Invoke(
                                (Action)(() =>
                                {
                                    try
                                    {
                                        DiagnosticCollectionView.Refresh();
                                    }
                                    catch (Exception ex)
                                    {
                                        LogService.WriteErrorLog(ex);
                                    }
                                }));
                        else
                            DiagnosticCollectionView.Refresh();
                    }
                }
                catch (Exception exception)
                {
                    LogService.WriteErrorLog(exception);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        ///     Save widgets order to XML file
        /// </summary>
        public void SaveWidgets(string viewModelType = null)
        {
            SaveWidgetSettings(viewModelType);
        }
        #endregion

        #region Command Methods
        private List<IEcuParameter> SortFuelSequence(List<IEcuParameter> items)
        {
            List<EcuParameter> emptyList = new List<EcuParameter>();
            items.ForEach(x => { Console.WriteLine(x.Value + " __Before"); });

            int count = items.FindAll(x => x.Value <= 501).Count;

            long temp = items.FirstOrDefault().Value;
            long max = items.Max(x => x.Value);
            var init = new long[8];
            var backup = new int[8];
            var collection = items.OrderBy(x => x.Value);
            int sequencyOrder = 0;
            int acceptable = 0;

            for (var i = 0; i < collection.Count(); i++)
            {
                for (var j = i; j < collection.Count(); j++)
                {
                    if (collection.ElementAt(j).Value < collection.ElementAt(i).Value + 500 && backup[j] == 0)
                    {
                        init[j] = collection.ElementAt(j).Value;
                        backup[j] = sequencyOrder + 1;
                        acceptable = 1;
                    }
                }

                if (acceptable == 1)
                {
                    sequencyOrder++;
                    acceptable = 0;
                }
            }
            return items;
        }

        /// <summary>
        ///     Validating any errors
        /// </summary>
        private void ValidateChangeMode()
        {
            try
            {
                if (!EcuControlService.CanQuery)
                    return;

                // The threshold parameters are filled in place by GetParameters, so the checks
                // below read fresh ECU values.
                var errorParameters = EcuParameterService.GetCommandParameters(EcuCommand.GetErrorParams).ToList();
                EcuControlService.GetParameters(
                   0x9,
                   errorParameters
                       );
                var rpm = DiagnosticViewModels.Find("rpm");
                var pressvap = DiagnosticViewModels.Find("pressvap");
                var presscol = DiagnosticViewModels.Find("presscol");
                var tempvap = DiagnosticViewModels.Find("tempvap");
                var diffpress = DiagnosticViewModels.Find("diffpress");

                // The diffpress widget joins the list only when it exists, so its error flag is
                // cleared together with the others.
                var ValidatingModels = new List<ParameterViewModel>
                {
                    rpm,
                    pressvap,
                    presscol,
                    tempvap
                };
                if(diffpress != null)
                    ValidatingModels.Add(diffpress);

                var taksShowingErrors = new Task(() =>
                {
                    ErrorShowTimerStart(ValidatingModels);
                }, tokenSource.Token);

                // rpm is flagged when the P2G_RPM_Over threshold is greater than its reading; with
                // a threshold of 1200 and a reading of 900 the widget gets HasError.
                if (rpm != null && errorParameters.Parameter("P2G_RPM_Over").ValueDivided > rpm.Value)
                {
                    rpm.HasError = true;
                }

                // Both pressure widgets and the diffpress widget are flagged when the threshold
                // exceeds the vaporizer pressure minus the collector pressure.
                if (pressvap != null && presscol != null && errorParameters.Parameter("P2G_Differential_Pressure_Over").ValueDivided > (pressvap.Value - presscol.Value))
                {
                    pressvap.HasError = true;
                    presscol.HasError = true;

                    if(diffpress != null)
                        diffpress.HasError = true;
                }
                if (tempvap != null && errorParameters.Parameter("P2G_Vaporizer_Temp_Over").ValueDivided > tempvap.Value)
                {
                    tempvap.HasError = true;
                }
       

                // When any widget is flagged, the shared token source is cancelled and replaced,
                // and a new task starts that clears the flags after ten seconds.
                if (ValidatingModels.Any(x => x.HasError))
                {
                    if (!taksShowingErrors.IsCompleted)
                    {
                        tokenSource.Cancel();
                        tokenSource = new CancellationTokenSource();
                    }
                    taksShowingErrors = new Task(() =>
                    {
                        ErrorShowTimerStart(ValidatingModels);
                    }, tokenSource.Token);
                    taksShowingErrors.Start();
                }
            }
            catch (Exception ex)
            {
                LogService.WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Waits ten seconds by checking a stopwatch in a loop and then clears HasError on the
        /// given widgets; if the shared token is cancelled first, it returns and leaves the flags
        /// set.
        /// </summary>
        private void ErrorShowTimerStart(List<ParameterViewModel> ValidatingModels)
        {
            var st = new Stopwatch();
            st.Restart();
            while (st.ElapsedMilliseconds < 10000)
            {
                if (tokenSource.IsCancellationRequested)
                {
                    st.Reset();
                    return;
                }
            }
            st.Reset();
            ValidatingModels.ForEach(x => x.HasError = false);
        }

        /// <summary>
        /// Returns true when both lists have the same count and every key of list1 appears in
        /// list2, whatever the order; duplicates are not counted, so keys {a, a} against {a, b}
        /// also return true, and any exception, such as a null list, returns false.
        /// </summary>
        public bool ArePermutations(ThreadSafeObservableCollection<WidgetSetting> list1, ThreadSafeObservableCollection<WidgetSetting> list2)
        {
            try
            {
                if (list1.Count != list2.Count)
                {
                    return false;
                }
                foreach (var item in list1)
                {
                    if(!list2.Any(x => x.Key == item.Key))
                    {
                            return false;
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Only the ECU connection subscription is removed here; the diagnostic event subscription
        /// stays in place.
        /// </summary>
        public override void ReleaseResources()
        {
            _eventAggregator?.GetEvent<EcuConnectedEvent>().Unsubscribe(EcuConnected);
            base.ReleaseResources();
        }

        protected void OnDeInitialize()
        { }

        /// <summary>
        /// Forces the injector controls to be rebuilt even when nothing marked them dirty.
        /// </summary>
        protected void DoInitialize()
        {
            InjectorsIsDirty = true;
            OnInitialize();
        }

        protected void InjectorCountChanged()
        {
            InjectorsIsDirty = true;
        }

        /// <summary>
        /// Called after each successful diagnostic event, except in scope mode for subclasses other
        /// than DiagnosticViewModel.
        /// </summary>
        protected abstract void OnDiagnosticElapsed();

        #region Properties
        /// <summary>
        ///     Gets diagnostic service.
        /// </summary>
        public IDiagnosticService DiagnosticService { get; }

        /// <summary>
        ///     Gets Filter keys for View to display.
        /// </summary>
        protected string[] FilterKeys
        {
            // Returns an empty array when WidgetSettings is null, which makes FilterParameters
            // hide every widget.
            get { return WidgetSettings != null ? WidgetSettings.Select(x => x.Key).ToArray() : Enumerable.Empty<string>().ToArray(); }
        }

        /// <summary>
        /// Static, so each constructor reassigns the same service for all instances.
        /// </summary>
        private static INotificationService _notificationService;
        /// <summary>
        /// The setter replaces the shared static collection, so the change reaches every instance
        /// even though only this one raises PropertyChanged.
        /// </summary>
        public ObservableCollection<CorrectionParamViewModel> CorrectionParametersViewModel { get { return _correctionParameterVieModels; } set { _correctionParameterVieModels = value; OnPropertyChanged("CorrectionParametersViewModel"); } }

        public ObservableCollection<InjectorButtonViewModel> InjectorButtons { get { return _injectorButtonViewModels; } }

        /// <summary>
        /// Vaporizer pressure minus collector pressure, for example 1.25 - 0.95 = 0.30; it returns
        /// 0 when either widget is missing.
        /// </summary>
        public decimal DiffPress
        {
            get
            {
                var presvap = DiagnosticViewModels.Find("pressvap");
                var perscol = DiagnosticViewModels.Find("presscol");
                if (presvap != null && perscol != null)
                    return presvap.Value - perscol.Value;
                return 0;
            }
        }

        /// <summary>
        ///     Gets Injector count.
        /// </summary>
        public long InjectorCount
        {
            get { return _injectorsCount; }
        }

        public string WorkingMode { get { return DiagnosticService.WorkingMode; } }

        public WorkingModeInfo Mode
        {
            get { return DiagnosticService.WorkingModeInfo; }
        }

        public static PultWidgetInfo PultWidgetInfo { get; set; }

        public ICollectionView DiagnosticCollectionView
        {
            get { return _collectionViewSource.View; }
        }

        public ThreadSafeObservableCollection<ParameterViewModel> DiagnosticViewModels
        {
            get { return _diagnosticViewModels; }
        }

        /// <summary>
        /// Taken once per instance at construction, so the correction total always sums these same
        /// parameter objects.
        /// </summary>
        public IList<IEcuParameter> CorrectionParameters { get; }

        /// <summary>
        /// The service interval is truncated to an int when read.
        /// </summary>
        protected int Interval
        {
            get { return (int) DiagnosticService.Interval; }
            set { DiagnosticService.Interval = value; }
        }

        protected IEcuParameterService EcuParameterService { get; }
        public IEcuControlService EcuControlService { get; }
        /// <summary>
        /// True when the number of visible gas injectors reading above zero equals InjectorCount;
        /// with four injectors all four must read above zero.
        /// </summary>
        public bool IsGasMode
        {
            get
            {
                return _diagnosticViewModels.OfType<GasInjectorViewModel>().Where(x => x.IsVisible).Count(x => x.Value > 0) == InjectorCount;
            }
        }

        /// <summary>
        /// Also reads gas injectors: true when the number of visible ones reading zero equals
        /// InjectorCount.
        /// </summary>
        public bool IsFuelMode
        {
            get
            {
                return _diagnosticViewModels.OfType<GasInjectorViewModel>().Where(x => x.IsVisible).Count(x => x.Value == 0) == InjectorCount;
            }
        }
        /// <summary>
        /// A plain property; setting it raises no PropertyChanged, so bindings do not see the
        /// change.
        /// </summary>
        public double MainWidgetsHeight {
            get { return  _mainWidgetsHeight; }
            set { _mainWidgetsHeight = value; }
        }
        #endregion

        #region Commands and Command Methods

        /// <summary>
        ///     Injector Sequencies command
        /// </summary>
        public ICommand SwitchInjectorSequence
        {
            get { return _switchInjectorSequence; }
        }

        /// <summary>
        ///     Stop Injector Sequencies command
        /// </summary>
        public ICommand StopInjectorSequenceCommand
        {
            get { return _stopInjectorSequenceCommand; }
        }

        /// <summary>
        ///     Switch Gas Injector command.
        /// </summary>
        public ICommand SwitchInjectorCommand
        {
            get { return _switchInjectorCommand; }
        }

        /// <summary>
        ///     Switch Mode Injector command.
        /// </summary>
        public ICommand SwitchModeCommand
        {
            get { return _switchModeCommand; }
        }

        /// <summary>
        ///     The Command will fire when user closed select categories menu
        /// </summary>
        public ICommand MenuItemClick
        {
            get { return _menuItemClickCommand; }
        }

        /// <summary>
        ///     Indicates whether Injector Sequence command can execute.
        /// </summary>
        /// <param name="arg">Command parameter.</param>
        /// <returns>True if command can execute, false otherwise.</returns>
        private bool SwitchInjectorSequenceCanExecute(object arg)
        {
            // The sequence command is available only while the view model is not busy and the ECU
            // can be queried.
            return !IsBusy && EcuControlService.CanQuery;
        }

        #region SequenceCommandMethods
        /// <summary>
        ///     Executes Injector sequence command
        /// </summary>
        /// <param name="arg">Command parameter.</param>
        private void SwitchInjectorSequenceExecute(object arg)
        {
            // Lays out the progress bars of the visible fuel injectors by their firing sequence;
            // the layout is computed only when the argument is a double, which serves as the
            // available width.
            var injectors = DiagnosticViewModels.OfType<FuelInjectorViewModel>().Where(x => x.IsVisible).ToList();
            var sequenceModel = EcuParameterService.GetCommandParameters(EcuCommand.GetSequenceParams).ToList();
            EcuControlService.GetParameters(0x7, sequenceModel);
            if (arg is double)
            {
                List<IEcuParameter> collection = new List<IEcuParameter>();

                // Each injector is paired with the sequence parameter whose Title equals the
                // injector's Key, so collection keeps the injector order.
                injectors.ForEach(x => { collection.Add(sequenceModel.Find(q => q.Title == x.Key)); });
       

                var processedSequence = collection.OrderBy(x => x.Value);

                var firstValues = new long[8];
                var backup = new int[8];
                int sequencyOrder = 0;
                int acceptable = 0;
                double margin = 0;

                // Groups the sorted values: a value joins the current group when it is below the
                // group's first value plus 500. For values 100, 300, 700 and 1300 the groups are
                // [1, 1, 2, 3]. Both arrays have eight slots, so the layout assumes at most eight
                // injectors.
                for (var i = 0; i < processedSequence.Count(); i++)
                {
                    for (var j = i; j < processedSequence.Count(); j++)
                    {
                        if (processedSequence.ElementAt(j).Value < processedSequence.ElementAt(i).Value + 500 && backup[j] == 0)
                        {
                            firstValues[j] = processedSequence.ElementAt(j).Value;
                            backup[j] = sequencyOrder + 1;
                            acceptable = 1;
                        }
                    }

                    if (acceptable == 1)
                    {
                        sequencyOrder++;
                        acceptable = 0;
                    }
                }

                // Finds the sorted position of the first injector's value; with equal values the
                // last matching position wins.
                int positionInSequence = 0;
                for (int i = 0; i < collection.Count; i++)
                {
                    if (collection[0].Value == firstValues[i])
                    {
                        positionInSequence = i;
                    }
                }

                // The first injector's group number minus one becomes the shift, so the groups are
                // renumbered to start from that injector's group.
                int dupplicateCheck = 0;

                if (backup[positionInSequence] != 1)
                    dupplicateCheck = backup[positionInSequence] - 1;

                int max = backup.Max();

                for (int i = 0; i < collection.Count; i++)
                {
                    var injector = injectors[i];

                    for (int j = 0; j < collection.Count; j++)
                    {
                        if (collection[i].Value == firstValues[j])
                            positionInSequence = j;
                    }
                    // Rotates the group numbers by the shift; with three groups and a shift of 1,
                    // groups 2, 3 and 1 become 1, 2 and 3.
                    if (dupplicateCheck != 0)
                    {
                        if (backup[positionInSequence] > dupplicateCheck)
                            backup[positionInSequence] = backup[positionInSequence] - dupplicateCheck;
                        else
                            backup[positionInSequence] = max + backup[positionInSequence] - dupplicateCheck;
                    }

                    // Each group moves the bar right by 20 units: group 1 gives -1 and group 3
                    // gives 39.
                    margin = 20 * (backup[positionInSequence] - 1) - 1;

                    injector.ProgressBarMargin = new Thickness(margin, 0, 0, 0);
                }

                // Every bar's width is the given width minus the margin left from the last loop
                // pass.
                injectors.ForEach(x => { x.ProgressBarWidth = (double)arg - margin; });
            }
        }
        #endregion

        private bool StopInjectorSequenceCommandCanExecute(object arg)
        {
            return !IsBusy;
        }

        /// <summary>
        /// Puts the bars back to a maximum of 50, a width of 350 and the group-1 margin of -1.
        /// </summary>
        private void StopInjectorSequenceCommandExecute(object obj)
        {
            var injectors = DiagnosticViewModels.OfType<FuelInjectorViewModel>().Where(x => x.IsVisible).ToList();
            injectors.ForEach(x => { ((ParameterViewModel)x).Maximum = 50; });
            injectors.ForEach(x => { x.ProgressBarWidth = 350; });
            injectors.ForEach(x => { x.ProgressBarMargin = new Thickness(-1, 0, 0, 0); });
        }

        /// <summary>
        ///     Indicates whether switch Gas Injector command can execute.
        /// </summary>
        /// <param name="arg">Command parameter.</param>
        /// <returns>True if command can execute, false otherwise.</returns>
        private bool SwitchInjectorCommandCanExecute(object arg)
        {
            return !IsBusy && EcuControlService.CanQuery;
        }

        /// <summary>
        ///     Switching any type(from button interface) injector value to min/max.
        /// </summary>
        /// <param name="obj">Command parameter.</param>
        private void SwitchInjectorCommandExecute(object obj)
        {
            // Switches one gas injector, or all of them for button 0, to the button's IsActive
            // state and then waits for the readings to follow; errors are logged, and ECU
            // validation errors are also shown to the user.
            try
            {
                // The argument must be the button index as an int; anything else throws and is
                // logged.
                var index = (int)obj;
                DiagnosticViewModels.ForEach(x => x.HasError = false);
                var valueModel = InjectorButtons.FirstOrDefault(x => x.Index == index);
                if (valueModel != null)
                {
                    var state = valueModel.IsActive;
                    if (valueModel.Index == 0)
                    {
                        DiagnosticViewModels.OfType<GasInjectorViewModel>().ForEach(x => x.IsSwitching = true);
                        EcuControlService.SwitchInjectors(state, null);
                        var timeout = 0;
                        if (state)
                        {
                            // Sleep while all Gas Injector is not activated or timeout expired.
                            while (DiagnosticViewModels.OfType<GasInjectorViewModel>().Where(x => x.IsVisible).Any(x => x.Value == 0 || !Mode.IsEnabledValve(x.Id - 17)))
                            {
                                Thread.Sleep(1000);

                                timeout += 1000;
                                if (timeout >= 5000)
                                    break;
                            }
                            // Thresholds are checked only after injectors are switched on.
                            ValidateChangeMode();
                        }
                        else
                            // Sleep while all Gas Injector is activated or timeout expired.
                            while (DiagnosticViewModels.OfType<GasInjectorViewModel>().Where(x => x.IsVisible).Any(x => x.Value > 0 || Mode.IsEnabledValve(x.Id - 17)))
                            {
                                Thread.Sleep(1000);
                                timeout += 1000;
                                if (timeout >= 5000)
                                    break;
                            }
                        DiagnosticViewModels.OfType<GasInjectorViewModel>().ForEach(x => x.IsSwitching = false);
                    }
                    else
                    {
                        // Uses the gas injector widget that the constructor linked to this button;
                        // a button with no linked widget throws and is logged.
                        valueModel.Parent.IsSwitching = true;
                        EcuControlService.SwitchInjectors(state, valueModel.Index);
                        var timeout = 0;
                        if (state)
                        {
                            // Sleep while the Gas Injector is not activated or timeout expired.
                            while (valueModel.Parent.Value == 0 || !Mode.IsEnabledValve(valueModel.Index - 1))
                            {
                                Thread.Sleep(1000);

                                timeout += 1000;
                                if (timeout >= 2000)
                                    break;
                            }
                            ValidateChangeMode();
                        }
                        else
                            // Sleep while the Gas Injector is activated or timeout expired.
                            while (valueModel.Parent.Value > 0 || Mode.IsEnabledValve(valueModel.Index - 1))
                            {
                                Thread.Sleep(1000);

                                timeout += 1000;
                                if (timeout >= 2000)
                                    break;
                            }
                        valueModel.Parent.IsSwitching = false;
                    }
                }
            }
            catch (EcuResponseValidationException exception)
            {
                // A rejected request still rechecks the thresholds, clears every gas injector's
                // switching flag and shows one message: the gas-level text for NotEnoughGasLevel,
                // the ECU message itself when it spans several lines, or else the error code.
                ValidateChangeMode();
                LogService.WriteErrorLog(exception);
                DiagnosticViewModels.OfType<GasInjectorViewModel>().ForEach(x => x.IsSwitching = false);
                if (exception.Error == RequestError.NotEnoughGasLevel)
                    _notificationService.ShowMessage(string.Format("{0} ", Strings.Unable2GasDueError));
                else if (exception.Message.Contains("\r\n"))
                    _notificationService.ShowMessage(exception.Message);
                else
                    _notificationService.ShowMessage(string.Format("{0}: {1}", Strings.ErrorCode, exception.ErrorCode));
            }
            catch (Exception exception)
            {
                LogService.WriteErrorLog(exception);
            }
        }

        /// <summary>
        ///     Indicates whether switch Mode Injector command can execute.
        /// </summary>
        /// <param name="arg">Command parameter.</param>
        /// <returns>True if command can execute, false otherwise.</returns>
        private bool SwitchModeCommandCanExecute(object arg)
        {
            // Mode switching also requires a known working mode.
            return !IsBusy && EcuControlService.CanQuery && Mode != null;
        }

        /// <summary>
        /// Shared by ValidateChangeMode and ErrorShowTimerStart; it is cancelled and replaced
        /// whenever the error flags are raised again.
        /// </summary>
        private CancellationTokenSource tokenSource = new CancellationTokenSource();


        private bool MenuItemClickCanExecute(object arg)
        {
            return !IsBusy;
        }

        /// <summary>
        /// Runs when the widget menu closes: it copies the WidgetSettings of the expander's view
        /// model, syncs their visibility from the shared widgets and saves them to the file.
        /// </summary>
        private void MenuItemClickCommandExecute(object obj)
        {
            if (obj != null && obj is Expander)
            {
                var dataContext = (obj as Expander).DataContext;
                if (dataContext is DiagnosticBaseViewModel)
                {
                    var viewModel = dataContext as DiagnosticBaseViewModel;
                    // ReSharper disable once LoopCanBeConvertedToQuery
                    WidgetSettings = viewModel?.WidgetSettings;
                    // When the data context carries no settings, WidgetSettings becomes null and
                    // this loop is skipped.
                    foreach (var widgetSettings in WidgetSettings ?? Enumerable.Empty<WidgetSetting>())
                    {
                        var viewModelParameter =
                            _diagnosticViewModels.FirstOrDefault(x => x.Key == widgetSettings.Key);
                        if (viewModelParameter != null)
                            widgetSettings.IsVisible = viewModelParameter.IsVisible;
                    }
                    // Passes the data context's type name, although SaveWidgetSettings chooses the
                    // record group from the static flags.
                    SaveWidgets(viewModel.GetType().Name);
                }
            }
        }

        /// <summary>
        ///     Switching Mode from button interface to opposite.
        /// </summary>
        /// <param name="obj">Command parameter.</param>
        private void SwitchModeCommandExecute(object obj)
        {
            // Toggles between working modes 1 and 2 and waits for the gas injectors to follow;
            // IsBusy blocks the commands until the finally block resets it.
            try
            {
                if (Mode == null)
                    return;
                IsBusy = true;
                DiagnosticViewModels.ForEach(x => x.HasError = false);
                DiagnosticViewModels.OfType<GasInjectorViewModel>().ForEach(x => x.IsSwitching = true);
                // From function version 5 on, the requested mode is used instead of the current
                // one; 1 becomes 2, and 2 or any other value becomes 1.
                var set = (int)Mode.CurrentWorkingMode;
                if (EcuControlService.GetFunctionVersion() >= 5)
                    set = (int)Mode.SetWorkingMode;
                if (set == 1)
                {
                    set = 2;
                }
                else if (set == 2)
                {
                    set = 1;
                }
                else
                {
                    set = 1;
                }
                EcuControlService.SetWorkingMode((WorkingMode)set);

                // When switching to mode 2, each 250 ms poll takes 1000 from the budget, so with
                // no injector opening the wait ends after ten polls (2.5 s); each poll that finds
                // a newly opened injector removes one from the list and resets the budget to three
                // more polls.
                var budget = 10000;
                var openList = DiagnosticViewModels.OfType<GasInjectorViewModel>().Where(x => x.IsVisible).ToList();
                if (set == 2 || set == 3)
                {
                    while (DiagnosticViewModels.OfType<GasInjectorViewModel>().Where(x => x.IsVisible).Any(x => x.Value == 0))
                    {
                        Thread.Sleep(250);
                        if (openList.Any(x => x.Value > 0))
                        {
                            openList.Remove(openList.Find(x => x.Value > 0));
                            if (openList.Count == 0)
                                break;
                            budget = 3000;
                        }
                        budget -= 1000;
                        if (budget <= 0)
                            break;
                    }
                }
                else
                {
                    // When switching away, the budget starts at zero, so the wait lasts one poll
                    // unless that poll sees an injector close, which resets the budget to 3000.
                    budget = 0;
                    while (DiagnosticViewModels.OfType<GasInjectorViewModel>().Where(x => x.IsVisible).Any(x => x.Value > 0))
                    {
                        Thread.Sleep(250);
                        if (openList.Any(x => x.Value == 0))
                        {
                            openList.Remove(openList.Find(x => x.Value == 0));
                            if (openList.Count == 0)
                                break;
                            budget = 3000;
                        }
                        budget -= 1000;
                        if (budget <= 0)
                            break;
                    }
                }
                DiagnosticViewModels.OfType<GasInjectorViewModel>().ForEach(x => x.IsSwitching = false);

                // Thresholds are checked only after switching to a mode other than 1.
                if (set != 1)
                    ValidateChangeMode();
            }
            catch (EcuResponseValidationException exception)
            {
                // Unlike the injector command, this catch does not recheck thresholds; it logs,
                // clears the switching flags and shows the same three-way message.
                LogService.WriteErrorLog(exception);
                DiagnosticViewModels.OfType<GasInjectorViewModel>().ForEach(x => x.IsSwitching = false);

                if (exception.Error == RequestError.NotEnoughGasLevel)
                    _notificationService.ShowMessage(string.Format("{0} ", Strings.Unable2GasDueError));
                else if (exception.Message.Contains("\r\n"))
                    _notificationService.ShowMessage(exception.Message);
                else
                    _notificationService.ShowMessage(string.Format("{0}: {1}", Strings.ErrorCode, exception.ErrorCode));
            }
            catch (Exception exception)
            {
                LogService.WriteErrorLog(exception);
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion
    }
}
