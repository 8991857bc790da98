/*
 * Runs the installer step where the user picks a calibration method, swapping the main content
 * area between a line or multiplier calibration view and a map calibration view while the tab
 * control is collapsed. The constructor publishes five static commands bound to this instance's
 * handlers, so other views can trigger switches; the most recently constructed instance receives
 * them. Sub-views come from the service locator and are cached in fields, being reused while their
 * mode still matches. Choosing a line or multiplier view may persist the correction control
 * through the step's view model. Changing method asks for confirmation, saves parameters, drops
 * the cached views and shows the tabs again.
 */
#region

using System;
using System.Windows;
using System.Windows.Input;
using static Aura.Comm.CommunicationModule;
using Aura.Core.MVVM;
using Aura.Core.Services;
using Aura.Installation.Models;
using Aura.Installation.Resources;
using Aura.Installation.ViewModels;
using Aura.Installation.ViewModels.Steps;
using MahApps.Metro.Controls.Dialogs;
using CommonServiceLocator;

#endregion

namespace Aura.Installation.Views.Steps
{
    public partial class CalibrationSelectionView : StepView
    {
        /// <summary>
        /// Static flag shared by all instances: set true when the map view is shown and false only
        /// when the method is changed.
        /// </summary>
        public static bool IsMapView = false;
        /// <summary>
        /// When false, switching to line or multiplier mode shows the view without saving a
        /// correction control.
        /// </summary>
        public static bool CanSetCorrectionControl = true;

        /// <summary>
        /// Assigned only in OnCreateViewModel; until then SetCorrectionControl does nothing.
        /// </summary>
        private CalibrationSelectionViewModel _viewModel;
        /// <summary>
        /// Cached line view, used for both line and multiplier modes; it is discarded and recreated
        /// when the requested mode differs from its IsMultiplierMode.
        /// </summary>
        private LineCalibrationView _view;
        private MapCalibrationView _mapView;

        public CalibrationSelectionView()
        {
            // The static command properties are reassigned by every constructor, so earlier
            // instances stop receiving these commands.
            ChangeControlCommand =
                new DelegateCommand(ChangeControlCommandExecute, ChangeControlCommandCanExecute);
            // The key binding and the menu item share one command, so both go through the same
            // confirmation.
            ChangeMethodKeyBinding.Command = ChangeMethodMenuItem.Command = ChangeControlCommand;

            SwitchToMapCommand = new DelegateCommand(SwitchToMapCommandExecute, SwitchToMapCommandCanExecute);
            SwitchToLineCommand = new DelegateCommand(SwitchToLineCommandExecute, SwitchToLineCommandCanExecute);
            SwitchToMultiplierCommand = new DelegateCommand(SwitchToMultiplierCommandExecute,
                SwitchToMultiplierCommandCanExecute);
            UpdateMapCurveCommand = new DelegateCommand(UpdateMapCurveCommandExecute,
                UpdateMapCurveCommandCanExecute);

            // to avoid warnings
            var changeControlCommand = ChangeControlCommand;
            var switchToMapCommand = SwitchToMapCommand;
            var switchToLineCommand = SwitchToLineCommand;
            var switchToMultiplierCommand = SwitchToMultiplierCommand;
            
            InitializeComponent();
            // Used by ChangeControlCommandExecute to ask for confirmation.
            NotificationService = ServiceLocator.Current.GetInstance<INotificationService>();
        }

        public static ICommand SwitchToMapCommand { get; private set; }
        public static ICommand SwitchToLineCommand { get; private set; }
        public static ICommand SwitchToMultiplierCommand { get; private set; }
        public static ICommand ChangeControlCommand { get; private set; }
        public static ICommand UpdateMapCurveCommand { get; private set; }

        private bool ChangeControlCommandCanExecute(object obj)
        {
            return true;
        }

        /// <summary>
        /// Any failure, including one from the dialog, is swallowed by the outer catch, so the
        /// method never throws to the caller.
        /// </summary>
        private async void ChangeControlCommandExecute(object obj)
        {
            try
            {
                var result =
                    await
                        NotificationService.ShowAskMessage(Strings.AskChangeMethod,
                            Strings.CalibrationStrategy, MessageDialogStyle.AffirmativeAndNegative);
                if (result == MessageDialogResult.Affirmative)
                {
                    try
                    {
                        // With no line view cached, da is null and the inner catch swallows the
                        // failure, so loading defaults, writing parameters and CancelEdit are
                        // skipped.
                        var da = _view?.DataContext as LineCalibrationViewModel;
                        DriverProfileService.LoadDefaultParameters(da.Model);
                        ViewModel.Model = da.Model;
                        ViewModel.ParametersWrite();
                        da?.CancelEdit();
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                    // Runs even when the block above failed, saving whatever model the view model
                    // currently holds.
                    DriverProfileService.UpdateProfileParameters(ViewModel.Model);

                    try
                    {
                        (_mapView?.DataContext as MapCalibrationViewModel)?.CancelEdit();
                    }
                    catch (Exception)
                    {
                        // ignored
                    }

                    // Clearing both cached views forces the next switch to create fresh ones from
                    // the service locator.
                    IsMapView = false;
                    _mapView = null;
                    _view = null;
                    MainContentControl.Content = null;
                    TabControl.Visibility = Visibility.Visible;
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        private bool SwitchToMultiplierCommandCanExecute(object obj)
        {
            return true;
        }

        private void SwitchToMultiplierCommandExecute(object obj)
        {
            try
            {
                // Example: a cached view in line mode is dropped here and a new one is created
                // with IsMultiplierMode true.
                if (_view != null && _view.IsMultiplierMode == false)
                    _view = null;
                if (_view == null)
                {
                    _view = ServiceLocator.Current.GetInstance<LineCalibrationView>();
                    _view.IsMultiplierMode = true;
                    // A bool argument sets map-button visibility only on a newly created view; any
                    // other argument keeps the new view's default.
                    if (obj is bool)
                        _view.IsMapButtonVisible = (bool) obj;
                    // Example: obj true makes IsMapButtonVisible true, so MultiplierMap is saved;
                    // obj false saves Multiplier.
                    if (CanSetCorrectionControl)
                        SetCorrectionControl(_view.IsMapButtonVisible
                            ? CorrectionControl.MultiplierMap
                            : CorrectionControl.Multiplier);
                }
                MainContentControl.Content = _view;
                TabControl.Visibility = Visibility.Collapsed;
                // Called on every switch, including when the cached view is reused.
                _view.InitializeComponent();
                Keyboard.Focus(MainContentControl);
            }
            catch (Exception)
            {
            }
        }

        private bool SwitchToLineCommandCanExecute(object obj)
        {
            return true;
        }

        private void SwitchToLineCommandExecute(object obj)
        {
            try
            {
                // Mirrors the multiplier switch: a cached view in multiplier mode is replaced by
                // one in line mode.
                if (_view != null && _view.IsMultiplierMode == true)
                    _view = null;
                if (_view == null)
                {
                    _view = ServiceLocator.Current.GetInstance<LineCalibrationView>();
                    _view.IsMultiplierMode = false;
                    if (obj is bool)
                        _view.IsMapButtonVisible = (bool) obj;
                    if (CanSetCorrectionControl)
                        SetCorrectionControl(_view.IsMapButtonVisible ? CorrectionControl.LineMap : CorrectionControl.Line);
                }
                MainContentControl.Content = _view;
                TabControl.Visibility = Visibility.Collapsed;
                _view.InitializeComponent();
                Keyboard.Focus(MainContentControl);
            }
            catch (Exception)
            {
            }
        }

        private void SwitchToMapCommandExecute(object o)
        {
            try
            {
                // Button visibility is set only when the map view is first created; a cached map
                // view keeps its earlier flags.
                if (_mapView == null)
                {
                    _mapView = ServiceLocator.Current.GetInstance<MapCalibrationView>();

                    // корректируем состояние кнопок
                    _mapView.IsLineButtonVisible = true;
                    // Example: a multiplier-mode line view as argument shows the multiplier button
                    // and hides the line button; a line-mode view shows the line button and hides
                    // the multiplier one; any other argument leaves the line button visible.
                    var v = o as LineCalibrationView;
                    if (v != null)
                    {
                        _mapView.IsMultiplierButtonVisible = v.IsMultiplierMode;
                        if (_mapView.IsMultiplierButtonVisible)
                            _mapView.IsLineButtonVisible = false;
                    }
                }
                IsMapView = true;
                MainContentControl.Content = _mapView;
                TabControl.Visibility = Visibility.Collapsed;
                _mapView.InitializeComponent();
                Keyboard.Focus(MainContentControl);
            }
            catch (Exception)
            {
            }
        }

        private bool SwitchToMapCommandCanExecute(object o)
        {
            return true;
        }

        private bool UpdateMapCurveCommandCanExecute(object obj)
        {
            return true;
        }

        private void UpdateMapCurveCommandExecute(object obj)
        {
            // Dispatcher.Invoke runs the refresh synchronously on the UI thread, so this command
            // may be executed from another thread.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    // Only the cached line view's model is refreshed; the map view is not touched.
                    if (_view != null)
                        (_view.DataContext as LineCalibrationViewModel).Update();
                }
                catch (Exception)
                {
                }
            }));
        }

        private void SetCorrectionControl(CorrectionControl correctionControl)
        {
            // Executes only when the view model exists and its command accepts this value.
            if (_viewModel != null &&
                _viewModel.SaveCorrectionControlCommand.CanExecute(correctionControl))
            {
                _viewModel.SaveCorrectionControlCommand.Execute(correctionControl);
            }
        }

        protected override StepViewModel OnCreateViewModel()
        {
            // Keeps a reference so SetCorrectionControl can reach the save command.
            _viewModel = new CalibrationSelectionViewModel();

            return _viewModel;
        }
        
        public INotificationService NotificationService { get; private set; }

        private void ToggleButton_Clicked(object sender, RoutedEventArgs e)
        {
            // After the toggle, the button text names the grid that is now visible.
            var button = (System.Windows.Controls.Button)sender;
            if (LineGrid.Visibility == Visibility.Visible)
            {
                button.Content = Strings.MultiplierCalibration;
                LineGrid.Visibility = Visibility.Collapsed;
                MultiplierGrid.Visibility = Visibility.Visible;
            }
            else
            {
                button.Content = Strings.LineCalibration;
                MultiplierGrid.Visibility = Visibility.Collapsed;
                LineGrid.Visibility = Visibility.Visible;
            }
        }
    }
}
