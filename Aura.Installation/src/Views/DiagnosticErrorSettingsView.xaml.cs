/*
 * Code-behind for the diagnostic error settings step. Its two command properties are bound to
 * buttons in the constructor: one writes parameters and one resets ECU actions. Both commands hand
 * the work to the DiagnosticErrorStepViewModel that is currently the DataContext. Errors from
 * either command are shown in a message box on the UI thread. The error list's font size also
 * follows the grid width.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Aura.Comm.Views;
using Aura.Core.MVVM;
using Aura.Installation.Resources;
using Aura.Installation.ViewModels.Steps;
using MahApps.Metro.Controls;
using CommonServiceLocator;

namespace Aura.Installation.Views
{
    /// <summary>
    /// Interaction logic for DiagnosticErrorSettingsView.xaml
    /// </summary>
    public partial class DiagnosticErrorSettingsView
    {
        private DiagnosticErrorStepViewModel _viewModel;

        #region CONSTRUTOR

        public DiagnosticErrorSettingsView()
        {
            InitializeComponent();

            // Both commands are created before any DataContext exists, so each handler reads the
            // view model from DataContext when it runs.
            ResetActionsCommand = new AsyncCommand(ResetActionsCommandExecute, ResetActionsCommandCanExecute);
            ButtonReset.Command = ResetActionsCommand;

            WriteParametersCommand = new AsyncCommand(WriteParametersCommandExecute, WriteParametersCommandCanExecute);
            WriteParametersButton.Command = WriteParametersCommand;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // The font switches at a width of 994: a grid 1000 wide gets size 20, and one 994 or
            // narrower gets 15.
            var width = ErrorGrid.ActualWidth;
            Errors.FontSize = ErrorGrid.ActualWidth > 994 ? 20 : 15;
        }

        private bool WriteParametersCommandCanExecute(object obj)
        {
            return true;
        }

        private void ShowError(Exception ex)
        {
            // Dispatcher.Invoke lets this be called from a non-UI thread, so the message box is
            // always shown on the UI thread.
            Application.Current.Dispatcher.Invoke(new Action(() => MessageBox.Show(ex.Message)));
        }

        private void WriteParametersCommandExecute(object obj)
        {
            try
            {
                // The view model is read again from DataContext on every run. If DataContext is
                // not a DiagnosticErrorStepViewModel, the resulting exception is caught below and
                // shown to the user.
                _viewModel = DataContext as DiagnosticErrorStepViewModel;
                if (_viewModel.WriteParametersCommand.CanExecute(null)) _viewModel.WriteParametersCommand.Execute(null);
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private bool ResetActionsCommandCanExecute(object obj)
        {
            // The reset command's handler uses _viewModel as it was stored here, so this check
            // must run before each execution.
            _viewModel = DataContext as DiagnosticErrorStepViewModel;
            // The reset button is disabled when there is no view model, when it is busy, when the
            // ECU cannot be queried, or when Function_Version is below 2. For example, version 1
            // disables it.
            if (_viewModel == null || _viewModel.IsBusy ||
                !_viewModel.EcuControlService.CanQuery || _viewModel.Function_Version<2)
                return false;

            return true;
        }

        private void ResetActionsCommandExecute(object obj)
        {
            try
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    var view = new MessageView(this.ActualWidth, Strings.ResetActionsTitle, Strings.ResetActionsQuestion, Visibility.Visible)
                    {
                        Owner = this
                    };
                    view.ShowDialog();
                    // A dialog closed without a choice gives null, and any answer other than true
                    // cancels the reset.
                    if (view.DialogResult == null || view.DialogResult.Value == false) return;
                    _viewModel.EcuControlService.ResetActions();
                    // The error model is rebuilt after the reset so the grid shows the state of
                    // the ECU after its actions were cleared.
                    _viewModel.InitErrorModel();
                }));
            }
            catch (Exception ex)
            {
                // Dispatcher.Invoke passes exceptions from the delegate back to the caller, so
                // failures in the reset also end up here.
                ShowError(ex);
            }
        }

        public ICommand ResetActionsCommand { get; private set; }
        public ICommand WriteParametersCommand { get; private set; }

        private void ToggleSwitch_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _viewModel = DataContext as DiagnosticErrorStepViewModel;
            // The event is not marked handled, so the toggle's own click behavior still runs
            // whatever this check finds.
            if (_viewModel != null && !_viewModel.IsBusy &&
                _viewModel.EcuControlService.CanQuery)
            {
                System.Console.WriteLine("can turn error");
            }
            
        }

        #endregion
    }
}
