/*
 * Metro-styled window for ECU parameter changes. The code only initializes the components; its
 * content and bindings come from the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;

namespace Aura.Installation.Views
{
    /// <summary>
    /// Interaction logic for EcuParameterChangesView.xaml
    /// </summary>
    public partial class EcuParameterChangesView : MetroWindow
    {

        #region CONSTRUCTOR

        public EcuParameterChangesView()
        {
            InitializeComponent();
        }

        #endregion

    }
}
