// Stand-in for MahApps.Metro's NumericUpDown: only the type, which the installation steps test
// key events against. It draws nothing.
namespace MahApps.Metro.Controls
{
    using System.Windows.Controls;

    public class NumericUpDown : Control
    {
    }
}
