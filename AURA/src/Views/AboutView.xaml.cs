/*
 * Shows the About view bound to its injected view model and runs the model's initialize command on
 * the first load, if it can execute.
 */
using System.Windows;
using Aura.Core.Controls;
using AURA.ViewModels;

namespace AURA.Views
{
    public partial class AboutView : BaseView
    {
        private readonly AboutViewModel _viewModel;

        public AboutView(AboutViewModel viewModel)
        {
            InitializeComponent();
            DataContext = _viewModel = viewModel;
        }

        private void AboutView_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing keeps initialization from running again if the view is reloaded.
            Loaded -= AboutView_OnLoaded;
            if (_viewModel.InitializeCommand.CanExecute(null))
            {
                _viewModel.InitializeCommand.Execute(null);
            }
        }
    }
}
