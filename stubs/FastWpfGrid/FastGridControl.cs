// Stand-in for FastWpfGrid's grid control: a plain control that keeps the members the program sets.
namespace FastWpfGrid
{
    using System.Windows.Controls;

    public class FastGridControl : Control
    {
        /// <summary>
        /// The colour theme ("Light" or "Dark") that the grids draw with.
        /// </summary>
        public static string AppTheme { get; set; }
    }
}
