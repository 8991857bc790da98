// Stand-in for MahApps.Metro's MetroWindow and TreeHelper: a plain WPF window with an
// overlay, so the program's own code runs. It draws no Metro style.
namespace MahApps.Metro.Controls
{
    using System.Windows;
    using System.Windows.Media;

    public class MetroWindow : Window
    {
        public void ShowOverlay()
        {
            Opacity = 0.7;
        }

        public void HideOverlay()
        {
            Opacity = 1;
        }
    }

    public static class TreeHelper
    {
        public static T TryFindParent<T>(this DependencyObject child) where T : DependencyObject
        {
            var parent = child == null ? null : VisualTreeHelper.GetParent(child) ?? LogicalTreeHelper.GetParent(child);
            while (parent != null && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent) ?? LogicalTreeHelper.GetParent(parent);
            }

            return parent as T;
        }
    }
}
