using System.Windows;
using Aura.Core.Services;

namespace Aura.Comm.Views
{
    /// <summary>
    /// Ctrl+F8: the state of the link to the unit.
    /// </summary>
    public partial class CommunicationView : Window
    {
        public CommunicationView(IEcuControlService ecuControlService)
        {
            InitializeComponent();
            DataContext = ecuControlService;
            Owner = Application.Current.MainWindow;
        }
    }
}
