using System.Windows;
using Aura.Comm.ViewModels;

namespace Aura.Comm.Views
{
    /// <summary>
    /// Asks for the port of the unit to reset; Ok closes it with DialogResult true.
    /// </summary>
    public partial class HardResetSettingsView : Window
    {
        private readonly HardResetSettingsViewModel _viewModel;

        public HardResetSettingsView(HardResetSettingsViewModel viewModel)
        {
            InitializeComponent();
            DataContext = _viewModel = viewModel;
            Owner = Application.Current.MainWindow;
        }

        public string SerialPort
        {
            get { return _viewModel.SerialPort; }
        }

        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
