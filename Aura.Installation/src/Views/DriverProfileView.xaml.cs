/*
 * Ties a driver profile editor's lifetime to its hosting view: closing is vetoed while the edit
 * view model's profile is invalid, and after closing that view model releases its resources.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Aura.Core.Controls;
using Aura.Core.MVVM;
using Aura.Installation.ViewModels;

namespace Aura.Installation.Views
{
    /// <summary>
    /// Interaction logic for DriverProfileView.xaml
    /// </summary>
    public partial class DriverProfileView : BaseView
    {
        public DriverProfileView()
        {
            this.InitializeComponent();
        }

        protected override void OnClosed()
        {
            (this.EditView.DataContext as DriverProfileEditViewModel)?.ReleaseResources();

            base.OnClosed();
        }

        protected override void OnClosing(CanExecuteRoutedEventArgs e)
        {
            var vm = this.EditView.DataContext as DriverProfileEditViewModel;

            // When the edit view has no such view model, closing is never blocked.
            if (vm != null && !vm.Profile.IsValid)
            {
                e.CanExecute = false;
            }

            base.OnClosing(e);
        }
    }
}
