/*
 * Opens the model map settings window, with its view model resolved from the service locator and
 * the adaptation and line map sections shown only when the caller asks. The caller's collected
 * petrol point values are handed to the view model before the XAML is loaded. Each reset button
 * forwards its sensor id to the view model.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using  CommonServiceLocator;
using Aura.Installation.ViewModels.Settings;
using MahApps.Metro.Controls;

namespace Aura.Installation.Views.Settings
{
    /// <summary>
    /// Interaction logic for ModelMapSettingsView.xaml
    /// </summary>
    public partial class ModelMapSettingsView : MetroWindow
    {
        /// <summary>
        /// View-ViewModel Connect 
        /// </summary>
        private ModelMapSettingsViewModel _viewModel;
        
        /// <summary>
        /// initialize view
        /// </summary>
        /// <param name="showAdaptationSettings"></param>
        /// <param name="showLineMapSettings"></param>
        /// <param name="collectedPetrolPointValues"></param>
        public ModelMapSettingsView(Visibility showAdaptationSettings = Visibility.Collapsed,
            Visibility showLineMapSettings = Visibility.Collapsed, List<long> collectedPetrolPointValues = null)
        {
            // DataContext is set before InitializeComponent so that bindings resolve against this
            // view model as the XAML is built; CollectedPetrolPoints may be null, which is the
            // parameter's default.
            DataContext = _viewModel = ServiceLocator.Current.GetInstance<ModelMapSettingsViewModel>();
            _viewModel.CollectedPetrolPoints = collectedPetrolPointValues;

            InitializeComponent();

            // Named elements exist only after InitializeComponent. One flag controls both the
            // adaptation settings and their progress control.
            AdaptationSettings.Visibility = showAdaptationSettings;
            AdaptationProgressControl.Visibility = showAdaptationSettings;
            LineMapSettings.Visibility = showLineMapSettings;
        }

        /// <summary>
        /// MetroWindow view loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// MetroWindow view Initialized
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MetroWindow_Initialized(object sender, System.EventArgs e)
        {
            
        }

        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            // The cast requires that this handler is attached only to buttons.
            var button = (Button)sender;
            // The sensor id comes from CommandParameter; a null parameter converts to 0, and a
            // non-numeric string throws FormatException.
            var sensorId = System.Convert.ToInt32(button.CommandParameter);
            _viewModel.SetTime(sensorId);
        }
    }
}
