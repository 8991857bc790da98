// Stand-in for MahApps.Metro's ThemeManager: switches the main window between a light and a dark
// base colour instead of swapping MahApps' theme dictionaries.
namespace MahApps.Metro
{
    using System.Windows;
    using System.Windows.Media;

    public static class ThemeManager
    {
        /// <summary>
        /// themeName is "BaseLight" or "BaseDark".
        /// </summary>
        public static void ChangeAppTheme(Application app, string themeName)
        {
            var isDark = themeName == "BaseDark";
            var window = app?.MainWindow;
            if (window != null)
            {
                window.Background = isDark ? Brushes.Black : Brushes.White;
                window.Foreground = isDark ? Brushes.White : Brushes.Black;
            }
        }
    }
}
