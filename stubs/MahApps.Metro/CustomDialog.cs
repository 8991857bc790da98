// Stand-in for MahApps.Metro's CustomDialog: a plain content control that holds a dialog's
// content. It draws no Metro style.
namespace MahApps.Metro.Controls.Dialogs
{
    using System.Windows.Controls;

    public class CustomDialog : ContentControl
    {
    }
}
