/*
 * Settings view that runs its view model's initialize command on the first load, then puts
 * keyboard focus in the company box, and has the view model release its resources when the view
 * closes.
 */
using System.Windows;
using Aura.Core.Controls;
using AURA.ViewModels;
using System.Windows.Input;

namespace AURA.Views
{
    public partial class SettingsView : BaseView
    {
        private readonly SettingsViewModel _viewModel;

        public SettingsView(SettingsViewModel viewModel)
        {
            _viewModel = viewModel;
            InitializeComponent();
            DataContext = _viewModel;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing keeps both initialization and the focus move from repeating on a later
            // load.
            Loaded -= UserControl_Loaded;
            if (_viewModel.InitializeCommand.CanExecute(null))
            {
                _viewModel.InitializeCommand.Execute(null);
            }
            Keyboard.Focus(CompanyTextBox);
        }

        protected override void OnClosed()
        {
            base.OnClosed();
            _viewModel.ReleaseResources();
        }
    }
}
