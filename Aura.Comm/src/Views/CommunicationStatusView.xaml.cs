/*
 * Status bar control whose bindings read the CommunicationStatusViewModel passed to its
 * constructor.
 */
using System.Windows.Controls;
using Aura.Comm.ViewModels;

namespace Aura.Comm.Views
{
    public partial class CommunicationStatusView : UserControl
    {
        public CommunicationStatusView(CommunicationStatusViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
