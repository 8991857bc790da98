using System.Windows;
using System.Windows.Controls;
using Aura.Installation.ViewModels;
using CommonServiceLocator;


namespace Aura.Installation.Views
{
    /// <summary>
    /// Interaction logic for CalibrationResultsView.xaml
    /// </summary>
    public partial class CalibrationResultsView
    {
        /// <summary>
        /// Assigned in the constructor and also used as the DataContext, so the bindings and this
        /// code share one instance.
        /// </summary>
        private CalibrationResultsViewModel _viewModel;

        #region CONSTRUTOR

        public CalibrationResultsView()
        {
            InitializeComponent();

            // The view model comes from the service locator rather than from XAML, so the
            // container decides whether each window gets a fresh or a shared instance.
            DataContext = 
                _viewModel =
                    CommonServiceLocator.ServiceLocator.Current
                        .GetInstance<CalibrationResultsViewModel>();
        }

        #endregion
        // Event that occurs when the view is loaded, so we can initialize the view model
        private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Initialization waits for Loaded, not the constructor, so it runs once the window is
            // shown, and only when the command allows it.
            if (_viewModel.InitializeCommand.CanExecute(null)) _viewModel.InitializeCommand.Execute(null);
        }
    }
}
