using System.Windows;
using System.Windows.Input;
using Aura.Core.Controls;
using Aura.Diagnostic.ViewModels;

namespace Aura.Diagnostic.Views
{
    /// <summary>
    /// The diagnostic dashboard: gauges, sensor widgets, injectors, corrections and the working mode.
    /// While it is loaded the widget layout is kept under the "DiagnosticViewModel" records of ws.xml.
    /// </summary>
    public partial class DiagnosticView
    {
        private readonly DiagnosticViewModel _viewModel;

        public DiagnosticView(DiagnosticViewModel viewModel)
        {
            InitializeComponent();
            DataContext = _viewModel = viewModel;
        }

        private void DiagnosticView_Loaded(object sender, RoutedEventArgs e)
        {
            DiagnosticBaseViewModel.DiagnosticIsLoaded = true;
            Widget.SaveWidgetPosition = SaveWidgetsPositions;
            _viewModel.LoadWidgets();
            if (_viewModel.InitializeCommand.CanExecute(null))
            {
                _viewModel.InitializeCommand.Execute(null);
            }
        }

        private void DiagnosticView_Unloaded(object sender, RoutedEventArgs e)
        {
            DiagnosticBaseViewModel.DiagnosticIsLoaded = false;
        }

        private void SaveWidgetsPositions()
        {
            _viewModel.SaveWidgets();
        }

        private void DiagnosticView_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The widget menu is offered only while widgets are in edit mode.
            WidgetMenu.Visibility = Widget.IsEditMode ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
