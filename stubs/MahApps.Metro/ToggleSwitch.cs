// Stand-in for MahApps.Metro's ToggleSwitch: a plain toggle button (on/off through IsChecked).
// It draws no switch.
namespace MahApps.Metro.Controls
{
    using System.Windows.Controls.Primitives;

    public class ToggleSwitch : ToggleButton
    {
    }
}
