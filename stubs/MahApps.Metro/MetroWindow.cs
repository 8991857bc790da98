// Stand-in for MahApps.Metro's MetroWindow and TreeHelper: a plain WPF window with an
// overlay, and the parent/child lookups of the visual tree, so the program's own code runs.
// It draws no Metro style.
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

        /// <summary>
        /// The first element of type T named childName below parent in the visual tree, or null.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent, string childName) where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }

            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                var element = child as FrameworkElement;
                if (child is T && (string.IsNullOrEmpty(childName) || (element != null && element.Name == childName)))
                {
                    return (T)child;
                }

                var found = FindChild<T>(child, childName);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }
    }
}
