/*
 * Creates the InjectionStepViewModel and guards the controls that change injection settings while
 * adaptation may be running. Opening a combo box or pressing the start/stop toggle first asks the
 * view model to stop adaptation. Mouse-wheel changes are blocked on the injector type combo box.
 */
using System.Diagnostics;
using System;
using System.Windows.Controls;
using System.Windows.Input;
using Aura.Installation.ViewModels.Steps;
using Aura.Installation.Resources;
using Aura.Installation.ViewModels;


namespace Aura.Installation.Views.Steps
{
    /// <summary>
    /// Interaction logic for InjectionView.xaml
    /// </summary>
    public partial class InjectionView : StepView
    {
        /// <summary>
        /// viewmodel view
        /// </summary>
        private InjectionStepViewModel _viewModel;

        /// <summary>
        /// constructor initialize component
        /// </summary>
        public InjectionView()
        {
            var sw = new Stopwatch();
            sw.Start();
            InitializeComponent();
            sw.Stop();
            var ellapsed = sw.Elapsed;
        }
        
        /// <summary>
        /// create a viewmodel
        /// </summary>
        /// <returns></returns>
        protected override StepViewModel OnCreateViewModel()
        {
            _viewModel = new InjectionStepViewModel();
            return _viewModel;
        }

        /// <summary>
        /// drop down gets open
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBox_DropDownOpened(object sender, System.EventArgs e)
        {
            // Before OnCreateViewModel has run, the handler does nothing and the drop-down stays
            // open.
            if(_viewModel != null)
            {
                var isStoppedAdaptation = _viewModel.AskToStopAdaptation();
                var comboBox = sender as ComboBox;

                // If adaptation isn't stopped, the drop-down is closed again straight away, so no
                // new value can be picked.
                if(!isStoppedAdaptation)
                {
                    comboBox.IsDropDownOpen = false;
                }
                else
                {
                    comboBox.IsDropDownOpen = true;
                }
            }
        }

        private void IsCheckedStartStop_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (_viewModel != null)
            {
                var isStoppedAdaptation = _viewModel.AskToStopAdaptation();

                // The mouse press isn't marked handled, so the toggle still receives it; instead,
                // the view model's IgnoreStartStop flag is set.
                if (!isStoppedAdaptation)
                {
                    _viewModel.IgnoreStartStop = true;
                }
            }
        }

        private void InjectorTypeCombobox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Marking the wheel event handled at the preview stage stops scrolling over the combo
            // box from changing the selected injector type.
            e.Handled = true;
        }
    }
}
