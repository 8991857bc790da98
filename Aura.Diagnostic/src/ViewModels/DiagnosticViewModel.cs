/*
 * Drives the diagnostic screen. The constructor sets a list of sensor keys and builds four
 * filtered views over the same DiagnosticViewModels collection, split by item type.
 * InitializeCommand runs OnInitialize, sorts the sensors on the UI dispatcher, reads the refresh
 * interval and then disables itself. Each diagnostic tick publishes the whole collection and runs
 * OnInitialize again when the injectors are dirty. The graph and diagnose commands resolve the
 * OscillographView and show it in the main region.
 */
using Aura.Comm.ViewModels;
using Aura.Core;
using Aura.Core.MVVM;
using Aura.Diagnostic.Models;
using Aura.Diagnostic.Views;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using CommonServiceLocator;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Aura.Core.Models;

namespace Aura.Diagnostic.ViewModels
{
	public class DiagnosticViewModel : DiagnosticBaseViewModel
	{
		private readonly IRegionManager _regionManager;
		private readonly IEventAggregator _eventAggregator;
		/// <summary>
		/// This is set only after initialization gets through the interval step. If an earlier step
		/// throws, it stays false and the command can be run again.
		/// </summary>
		private bool _isInitialized;
		private readonly CollectionViewSource _fuelInjectorsCollectionViewSource;
		private readonly CollectionViewSource _gasInjectorsCollectionViewSource;
		private readonly CollectionViewSource _sensorsCollectionViewSource;
		private readonly CollectionViewSource _gaugeSensorsCollectionViewSource;
		
		public ICollectionView GaugeSensors => _gaugeSensorsCollectionViewSource.View;
		public ICollectionView Sensors => _sensorsCollectionViewSource.View;
		public ICollectionView FuelInjectors => _fuelInjectorsCollectionViewSource.View;
		public ICollectionView GasInjectors => _gasInjectorsCollectionViewSource.View;
		
		public DiagnosticViewModel(
			IRegionManager regionManager,
			IEventAggregator eventAggregator)
		{
			_regionManager = regionManager;
			_eventAggregator = eventAggregator;

			SetDiagnosticFilter(new string[]
			{
				"presscol",
				"diffpress",
				"volt",
				"tempvap",
				"tempgas",
				"lambda"
			});

			// Each CollectionViewSource creates its own view over the shared collection, so the
			// filter and sort set on one view do not affect the other three.
			_sensorsCollectionViewSource = new CollectionViewSource { Source = DiagnosticViewModels };
			Sensors.Filter = OnFilterItem;

			_gaugeSensorsCollectionViewSource = new CollectionViewSource { Source = DiagnosticViewModels };
			GaugeSensors.Filter = x => x is ClassicGaugeViewModel;

			_gasInjectorsCollectionViewSource = new CollectionViewSource { Source = DiagnosticViewModels };
			GasInjectors.Filter = x => x is GasInjectorViewModel;

			_fuelInjectorsCollectionViewSource = new CollectionViewSource { Source = DiagnosticViewModels };
			FuelInjectors.Filter = x => x is FuelInjectorViewModel;

			InitializeCommand = new AsyncCommand(InitializeCommandExecute, InitializeCommandCanExecute);
			ViewGraphCommand = new DelegateCommand(ViewGraphCommandExecute, ViewGraphCommandCanExecute);
			ViewDiagnoseCommand = new DelegateCommand(ViewDiagnoseCommandExecute, ViewDiagnoseCommandCanExecute);
		}
		
		/// <summary>
		/// Injectors and gauges are turned away here because they have their own views. A
		/// ParameterViewModel passes when FilterKeys is null or holds its key. For example, with
		/// FilterKeys holding only "volt", "volt" shows and "rpm" does not. Items that are not
		/// ParameterViewModel never show.
		/// </summary>
		public bool OnFilterItem(object baseViewModel)
		{
			if (baseViewModel is FuelInjectorViewModel)
				return false;
			if (baseViewModel is GasInjectorViewModel)
				return false;
			if (baseViewModel is ClassicGaugeViewModel)
				return false;
			var param = baseViewModel as ParameterViewModel;
			if (param != null)
			{
				if (FilterKeys == null)
					return true;
				if (FilterKeys.Contains(param.Key))
					return true;
			}
			return false;
		}

		protected override void OnDiagnosticElapsed()
		{
			try
			{
				// Exceptions are logged so that a failing tick does not escape the timer callback.
				_eventAggregator.GetEvent<DiagnosticPointEvent>().Publish(DiagnosticViewModels);
				if (InjectorsIsDirty)
				{
					OnInitialize();
				}
			}
			catch (Exception ex)
			{
				LogService.WriteErrorLog(ex);
			}
		}

		#region InitializeCommand
		/// <summary>
		/// The command is disabled while busy and for good once a run has completed.
		/// </summary>
		private bool InitializeCommandCanExecute(object arg)
		{
			return !IsBusy && !_isInitialized;
		}

		private void InitializeCommandExecute(object obj)
		{
			try
			{
				IsBusy = true;
				// do initialize
				OnInitialize();
				// sort Sensors
				if (!Application.Current.Dispatcher.CheckAccess())
				{
					Application.Current.Dispatcher.Invoke(() =>
					{
						try
						{
							// Clearing first keeps repeated runs from stacking duplicate Order
							// sort descriptions.
							Sensors.SortDescriptions.Clear();
							Sensors.SortDescriptions.Add(new SortDescription("Order", ListSortDirection.Ascending));
						}
						catch (Exception ex)
						{
							LogService.WriteErrorLog(ex);
						}
					});
				}
				else
				{
					Sensors.SortDescriptions.Clear();
					Sensors.SortDescriptions.Add(new SortDescription("Order", ListSortDirection.Ascending));
				}
				// set updating interval
				var interval = 0;
				try
				{
					// A missing or unreadable setting is logged and leaves interval at 0. Any
					// value of zero or below falls back to 300, so a setting of -5 gives 300.
					interval = AppSettings.GetValue<int>("time_rate_diagnostics");
				}
				catch (Exception ex)
				{
					LogService.WriteErrorLog(new Exception("Invalid time_rate_diagnostics setting", ex));
				}
				if (interval <= 0)
				{
					interval = 300;
				}
				Interval = interval;
				_isInitialized = true;
			}
			catch (Exception ex)
			{
				LogService.WriteErrorLog(ex);
			}
			finally
			{
				IsBusy = false;
				// The empty property name tells bindings that every property changed. It sits in
				// finally, so this also happens after a failure.
				OnPropertyChanged(string.Empty);
			}
		}

		public ICommand InitializeCommand { get; private set; }
		#endregion

		#region ViewGraphCommand
		private bool ViewGraphCommandCanExecute(object o)
		{
			return true;
		}

		private void ViewGraphCommandExecute(object o)
		{
			try
			{
				// Clicks are ignored while initialization is busy.
				if (IsBusy) return;
				var cedv = ServiceLocator.Current.GetInstance<OscillographView>();
				// The first call gives the view a full parameter set, leaving out control, timing,
				// all-parameters and correction items and the "injectorcheck" key. Later calls
				// only refresh the gas and fuel injector items.
				if (!cedv.HasParameters)
				{
					// передаем параметры циклограммы
					cedv.SetParameters(DiagnosticViewModels.Where(x =>
						x is InjectorControlParameterViewModel == false &&
						x is InjectorTimingParameterViewModel == false &&
						x is AllParametersViewModel == false &&
						x is CorrectionParameterViewModel == false &&
						x.Key != "injectorcheck"));
				}
				else
				{
					// обновляем параметры циклограммы
	                cedv.UpdateParameters(DiagnosticViewModels.Where(x =>
						x is GasInjectorViewModel || 
						x is FuelInjectorViewModel));
				}
				
			    // The view is added to the region only once, and Activate then brings it forward
			    // on every call.
			    if (!_regionManager.Regions[RegionNames.MainRegion].Views.Contains(cedv))
			    {
					_regionManager.AddToRegion(RegionNames.MainRegion, cedv); 
			    }
                _regionManager.Regions[RegionNames.MainRegion].Activate(cedv);

			}
			catch (Exception ex)
			{
				LogService.WriteErrorLog(ex);
			}
		}

		public ICommand ViewGraphCommand { get; private set; }
		#endregion

		#region ViewDiagnoseCommand
		private bool ViewDiagnoseCommandCanExecute(object o)
		{
			return true;
		}

		private void ViewDiagnoseCommandExecute(object o)
		{
			try
			{
				if (IsBusy) return;
				// This resolves the same OscillographView type as the graph command but never sets
				// or updates its parameters.
				var view = ServiceLocator.Current.GetInstance<OscillographView>();
				// Like ViewGraphCommandExecute, this adds the view only when the region does not
				// already hold it.
				if (!_regionManager.Regions[RegionNames.MainRegion].Views.Contains(view))
				{
					_regionManager.AddToRegion(RegionNames.MainRegion, view);
				}
				_regionManager.Regions[RegionNames.MainRegion].Activate(view);
			}
			catch (Exception ex)
			{
				LogService.WriteErrorLog(ex);
			}
		}

		public ICommand ViewDiagnoseCommand { get; private set; }
		#endregion
	}
}
