/*
 * Window that shows ECU changes through a view model taken from the service locator. The view
 * model's Close event shuts the window from any thread. Closing is blocked while the view model is
 * busy and has items; with items and an idle view model, the cancel command runs instead of the
 * normal close path. Two header radio buttons inside the data grid select all old or all new
 * parameter values, and the handler keeps them mutually exclusive.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Aura.Installation.ViewModels;
using MahApps.Metro.Controls;
using CommonServiceLocator;

namespace Aura.Installation.Views
{
    /// <summary>
    /// Interaction logic for EcuChangesView.xaml
    /// </summary>
    public partial class EcuChangesView
    {
        private EcuChangesViewModel _viewModel;

        #region CONSTRUCTOR

        public EcuChangesView()
        {
            InitializeComponent();

            DataContext = _viewModel = ServiceLocator.Current.GetInstance<EcuChangesViewModel>();
            // This subscription is removed in OnClosing, but only on the path that reaches
            // base.OnClosing.
            _viewModel.Close += _viewModel_Close;
        }


        private void _viewModel_Close(object sender, System.EventArgs e)
        {
            // Ask about dispatcher:
            // http://stackoverflow.com/questions/4036510/comparison-of-begininvoke-and-invoke
            // http://www.tech-archive.net/Archive/DotNet/microsoft.public.dotnet.framework.drawing/2004-06/0022.html
            if (Dispatcher.CheckAccess()) Close();
            else Dispatcher.Invoke(new System.Action(Close));
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (!_viewModel.Items.IsEmpty)
            {
                if (_viewModel.IsBusy)
                {
                    // Setting Cancel keeps the window open while an operation is running on
                    // non-empty items.
                    e.Cancel = true; return;
                } else if (_viewModel.CancelCommand.CanExecute(null)) {
                    // The early return skips the unsubscription and base.OnClosing on this path.
                    _viewModel.CancelCommand.Execute(null); return;
                }
            }
            _viewModel.Close -= _viewModel_Close;
            base.OnClosing(e);
        }

        #endregion

        #region METHODS

        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            var radioButton = sender as RadioButton;
            // The button's name, either "OldRadioButton" or "NewRadioButton", is passed as the
            // parameter that chooses which side to select.
            _viewModel.SelectAllParametersCommand.Execute(radioButton.Name);

            try
            {
                if (radioButton.Name == "OldRadioButton")
                {
                    // The radio buttons sit inside the grid's visual tree, so the opposite one is
                    // found by name and unchecked by hand. Failures in the lookup are ignored.
                    RadioButton newRadioButton = TreeHelper.FindChild<RadioButton>(ItemsDataGrid, "NewRadioButton");
                    if (newRadioButton != null) newRadioButton.IsChecked = false;
                }

                if (radioButton.Name == "NewRadioButton")
                {
                    RadioButton oldRadioButton = TreeHelper.FindChild<RadioButton>(ItemsDataGrid, "OldRadioButton");
                    if (oldRadioButton != null) oldRadioButton.IsChecked = false;
                }
            }
            catch
            {
            }
        }


        #endregion
    }
}
