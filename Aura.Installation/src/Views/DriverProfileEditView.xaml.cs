/*
 * Code-behind for the driver profile edit step. It creates its view model through the service
 * locator and forwards make and model choices to the view model's load commands. It also manages
 * which field gets focus first and limits the vehicle number box to ASCII letters and digits.
 * Clicks on three rectangles call static delegates that the hosting code supplies. Three DockPanel
 * handlers toggle and restyle a device info menu. Loading pair points is switched on when the view
 * loads and switched off when it unloads.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Aura.Core.Helpers;
using Aura.Installation.Resources;
using Aura.Installation.ViewModels;
using CommonServiceLocator;
using System.Windows.Threading;

namespace Aura.Installation.Views
{
    /// <summary>
    /// Interaction logic for DriverProfileEditView.xaml
    /// </summary>
    public partial class DriverProfileEditView
    {

        #region FIELDS

        /// <summary>
        /// This field is set by OnCreateViewModel and used by every handler below.
        /// </summary>
        private DriverProfileEditViewModel _viewModel;

        /// <summary>
        /// These delegates are assigned from outside this class. The rectangle handlers call them
        /// and ignore the bool they return.
        /// </summary>
        public static Func<bool> ShowDiagnoseView;
        public static Func<bool> ShowFirmareUpdateView;
        public static Func<bool> ShowLineMapView;

        #endregion






        #region CONSTRUCTOR

        public DriverProfileEditView()
        {
            // This call is required by the designer.
            InitializeComponent();

            // _viewModel must already be assigned through OnCreateViewModel when this runs. The
            // line-map flag starts false and is set true only by RectangleLineMap_MouseDown.
            _viewModel.IsPressedLineMap = false;
        }

        #endregion

        #region METHODS

        protected override ViewModels.StepViewModel OnCreateViewModel()
        {
            // Create main view model
            _viewModel = ServiceLocator.Current.GetInstance<DriverProfileEditViewModel>();
            // The same instance is stored in _viewModel and returned to the base step view.
            return _viewModel;
        }

        // Method executed when make changes
        private void OnMakeSelected(object sender, RoutedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            if (comboBox == null) return;
            // The selected make is passed to the command as its parameter; the models it loads
            // then drive OnModelSelected.
            if(_viewModel.LoadModelsCommand.CanExecute(comboBox.SelectedItem)) _viewModel.LoadModelsCommand.Execute(comboBox.SelectedItem);
        }

        // Method executed when model changes
        private void OnModelSelected(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            if (comboBox == null) return;
            // The selected model becomes the parameter for loading modifications, the last step of
            // the make, model and modification chain.
            if(_viewModel.LoadModificationsCommand.CanExecute(comboBox.SelectedItem)) _viewModel.LoadModificationsCommand.Execute(comboBox.SelectedItem);
        }

        // Event that occurs when the view is loaded, so we can start loading pair points and set the initial focus
        private void DriverProfileView_OnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception from starting pair point loading is swallowed, so focus is still
                // set below.
                _viewModel.LoadPairPoints = true;
            }
            catch (Exception ex)
            {
            }



            
            // Set focus on VehicleNumber
            if (string.IsNullOrEmpty(_viewModel.Profile.VehicleNumber))
            {
                // Focus goes to the first empty field: vehicle number, then make, otherwise first
                // name. The logical focus and the keyboard focus are set together.
                FocusManager.SetFocusedElement(this, VehicleNumberBox);
                Keyboard.Focus(VehicleNumberBox);
                return;
            }
            // Set focus on Make
            if (string.IsNullOrEmpty(_viewModel.Profile.Make))
            {
                FocusManager.SetFocusedElement(this, MakeSelectBox);
                Keyboard.Focus(MakeSelectBox);
                return;
            }
            // Set focus on First name
            FocusManager.SetFocusedElement(this, FirstNameTextBox);
            Keyboard.Focus(FirstNameTextBox);
        }

       

        private void VehicleNumberBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Check digit and alphabetical characters
            if (!e.Key.IsKeyAChar() && !e.Key.IsKeyADigit())
            {
                // Marking the event handled blocks any key that is neither a letter nor a digit.
                e.Handled = true;
            }

            Console.WriteLine("down");




            
        }

        private void VehicleNumberBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            {
                try
                {
                        // Text of 4 to 10 ASCII letters or digits passes unchanged.
                        if (!Regex.IsMatch(VehicleNumberBox.Text, "^[A-Za-z0-9]{4,10}$"))
                        {
                            string newChar = "";

                            // The replacement fallbacks use an empty string, so any non-ASCII
                            // character is dropped instead of being turned into '?'. For example,
                            // "AB€12" becomes "AB12". ASCII punctuation and the length limit are
                            // not touched here.
                            Encoding noASCIIEncoding = Encoding.GetEncoding(Encoding.ASCII.CodePage,
                                new EncoderReplacementFallback(newChar), new DecoderReplacementFallback(newChar));

                            var bytes = noASCIIEncoding.GetBytes(VehicleNumberBox.Text);
                            var str = noASCIIEncoding.GetString(bytes);
                            VehicleNumberBox.Text = str;

                            // Fix issue: when wrote string a numeric Value, then control delete and start wrote a text.
                            VehicleNumberBox.SelectionStart = VehicleNumberBox.Text.Length;
                        }
                }
                catch
                {
                }
            }
        }

        private void Rectangle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ShowDiagnoseView();
        }

        private void RectangleFirmware_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ShowFirmareUpdateView();
        }

        private void RectangleLineMap_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The flag is set before the view switches, so the view model can tell that the line
            // map was requested from here.
            _viewModel.IsPressedLineMap = true;
            ShowLineMapView();
        }

        private void DockPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is DockPanel)
            {
                try
                {
                    
                    DockPanel myDockPanel = sender as DockPanel;
                    // The handler expects the panel's children in a fixed order: the ellipse at
                    // index 0, then two paths. Other layouts cause null or index errors, which the
                    // empty catch swallows.
                    System.Windows.Shapes.Path iconPath = (myDockPanel.Children[1] as System.Windows.Shapes.Path);
                    System.Windows.Shapes.Path iconMenu = (myDockPanel.Children[2] as System.Windows.Shapes.Path);

                    // The menu toggles the device info panel and shows only one of the two icons
                    // at a time.
                    if (DeviceInfoStackPanel.Visibility == Visibility.Collapsed)
                    {
                        DeviceInfoStackPanel.Visibility = Visibility.Visible;
                        iconMenu.Visibility = Visibility.Visible;
                        iconPath.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        DeviceInfoStackPanel.Visibility = Visibility.Collapsed;
                        iconMenu.Visibility = Visibility.Collapsed;
                        iconPath.Visibility = Visibility.Visible;
                    }
                    

                    
                }
                catch
                {
                }
            }
        }

        private void DockPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is DockPanel)
            {
                try
                {
                    
                    DockPanel myDockPanel = sender as DockPanel;
                    
                    System.Windows.Shapes.Ellipse ellipse = (myDockPanel.Children[0] as System.Windows.Shapes.Ellipse);
                    System.Windows.Shapes.Path iconPath = (myDockPanel.Children[1] as System.Windows.Shapes.Path);
                    System.Windows.Shapes.Path iconMenu = (myDockPanel.Children[2] as System.Windows.Shapes.Path);
                
                    // A missing AccentColorBrush resource fails the cast, and the catch swallows
                    // the error, leaving the panel unstyled.
                    myDockPanel.Background = (System.Windows.Media.SolidColorBrush)System.Windows.Application.Current.Resources["AccentColorBrush"];
                    SolidColorBrush mySolidColorBrush = new SolidColorBrush();

                    mySolidColorBrush.Color = Colors.Gray;
                    ellipse.Stroke = mySolidColorBrush;
                    iconPath.Fill = mySolidColorBrush;
                    iconMenu.Fill = mySolidColorBrush;

                }
                catch
                {
                }
            }
        }

        private void DockPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is DockPanel)
            {
                try
                {

                    DockPanel myDockPanel = sender as DockPanel;

                    System.Windows.Shapes.Ellipse ellipse = (myDockPanel.Children[0] as System.Windows.Shapes.Ellipse);
                    System.Windows.Shapes.Path iconPath = (myDockPanel.Children[1] as System.Windows.Shapes.Path);
                    System.Windows.Shapes.Path iconMenu = (myDockPanel.Children[2] as System.Windows.Shapes.Path);

                    SolidColorBrush mySolidColorBrush2 = new SolidColorBrush();
                    mySolidColorBrush2.Color = Colors.Transparent;
                    // The leave handler undoes the hover look: a transparent background and white
                    // strokes and fills in place of gray.
                    myDockPanel.Background = mySolidColorBrush2;

                    SolidColorBrush mySolidColorBrush = new SolidColorBrush();

                    mySolidColorBrush.Color = Colors.White;
                    ellipse.Stroke = mySolidColorBrush;
                    iconPath.Fill = mySolidColorBrush;
                    iconMenu.Fill = mySolidColorBrush;

                }
                catch
                {
                }
            }
        }



        private void StepView_Unloaded(object sender, RoutedEventArgs e)
        {
            // Pair point loading stops before the base unload logic runs, mirroring the Loaded
            // handler that started it.
            _viewModel.LoadPairPoints = false;
            base.OnUnloaded();



        }

        #endregion
    }
}
