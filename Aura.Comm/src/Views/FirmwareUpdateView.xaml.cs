using System.Windows;
using Aura.Comm.ViewModels;
using Aura.Core.Common;
using Aura.Core.Controls;

namespace Aura.Comm.Views
{
    /// <summary>
    /// Firmware update screen. It lists the files when shown and releases its view model when
    /// closed; it cannot be closed while a firmware is being written.
    /// </summary>
    public partial class FirmwareUpdateView : BaseView
    {
        private readonly FirmwareUpdateViewModel _viewModel;

        public FirmwareUpdateView(FirmwareUpdateViewModel viewModel)
        {
            InitializeComponent();
            DataContext = _viewModel = viewModel;
        }

        private void FirmwareUpdateView_OnLoaded(object sender, RoutedEventArgs e)
        {
            _viewModel.IsActiveFWView = true;
            if (_viewModel.InitializeCommand.CanExecute(null))
            {
                _viewModel.InitializeCommand.Execute(null);
            }
        }

        protected override void OnClosing(System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = AppView.CanExit;
        }

        protected override void OnClosed()
        {
            _viewModel.IsActiveFWView = false;
            _viewModel.ReleaseResources();
            base.OnClosed();
        }
    }
}
