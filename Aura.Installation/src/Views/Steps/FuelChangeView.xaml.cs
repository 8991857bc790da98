/*
 * Paints the two fuel change tabs so that the selected tab gets the AccentColorBrush4 resource and
 * the other tab gets AccentColorBrush3, reading both brushes from the application resources.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Aura.Installation.Resources;
using Aura.Installation.ViewModels;
using Aura.Installation.ViewModels.Steps;

namespace Aura.Installation.Views.Steps
{
    /// <summary>
    /// Interaction logic for FuelChangeView.xaml
    /// </summary>
    public partial class FuelChangeView : StepView
    {
        FuelChangeStepViewModel _viewModel;

        public FuelChangeView()
        {
            InitializeComponent();
            // Applies the tab colours once at construction, because no click has happened yet; the
            // handler reads only the tabs' IsSelected state, so null sender and args are harmless.
            TabItem_PreviewMouseLeftButtonDown(null, null);
        }

        protected override StepViewModel OnCreateViewModel()
        {
            _viewModel = new FuelChangeStepViewModel();
            return _viewModel;
        }

        private void TabItem_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // When neither tab is selected, both backgrounds stay as they are.
            if(FirstTab.IsSelected)
            {
                SecondTab.Background = (SolidColorBrush)Application.Current.Resources["AccentColorBrush3"];
                FirstTab.Background = (SolidColorBrush)Application.Current.Resources["AccentColorBrush4"];
            }
            else if(SecondTab.IsSelected)
            {
                SecondTab.Background = (SolidColorBrush)Application.Current.Resources["AccentColorBrush4"];
                FirstTab.Background = (SolidColorBrush)Application.Current.Resources["AccentColorBrush3"];
            }
        }
    }
}
