/*
 * Code-behind for the driver profile view. After loading its XAML, it stores a DriverProfileUtils
 * instance in the control's resources under the key driverprofileutils.
 */
using System.Windows;
using System.Windows.Controls;

using Aura.Diagnostic;
using Aura.Core.DriverProfiles;
using Aura.Installation.ViewModels;
using Aura.Core.Common.DriverProfiles;

namespace Aura.Installation.Views
{
    public partial class DriverProfile : UserControl
    {
        public DriverProfile()
        {
            InitializeComponent();
            this.Resources["driverprofileutils"] = new DriverProfileUtils();
        }
    }
}
