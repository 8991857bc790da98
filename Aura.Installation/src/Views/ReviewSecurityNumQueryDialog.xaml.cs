using System.Windows;

using MahApps.Metro.Controls.Dialogs;

using Aura.Installation.ViewModels;

namespace Aura.Installation.Views
{
    /// <summary>
    /// A dialog for a simple question
    /// </summary>
    public partial class ReviewSecurityNumQueryDialog
    {
        /// <summary>
        /// The dialog's content and behaviour all come from the XAML loaded here.
        /// </summary>
        public ReviewSecurityNumQueryDialog()
        {
            InitializeComponent();
        }
    }
}
