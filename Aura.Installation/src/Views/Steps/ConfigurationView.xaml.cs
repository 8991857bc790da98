/*
 * Code-behind for the configuration step. It takes its view model from the service locator and
 * works the six settings sections as an accordion: clicking a header DockPanel picks a section by
 * comparing the header's DataContext text to fixed labels, and at most one section is open at a
 * time. Each header is expected to hold a Grid as its first child, with an Ellipse at index 0 and
 * two arrow Paths at indices 1 and 2. The click and hover handlers change these shapes, and any
 * exception from a header with a different layout is swallowed. Disabling or enabling a header
 * collapses every section.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using CommonServiceLocator;
using Aura.Installation.ViewModels.Steps;
using Aura.Diagnostic;
using Aura.Installation.Resources;

namespace Aura.Installation.Views.Steps
{
    /// <summary>
    /// Логика взаимодействия для ConfigurationView.xaml
    /// </summary>
    public partial class ConfigurationView : StepView
    {
        /// <summary>
        /// Holds the same instance that OnCreateViewModel hands to the base class.
        /// </summary>
        ConfigurationViewModel _viewModel;

        public ConfigurationView()
        {
            InitializeComponent();
        }

        protected override Installation.ViewModels.StepViewModel OnCreateViewModel()
        {
            return _viewModel = ServiceLocator.Current.GetInstance<ConfigurationViewModel>();
        }

        /// <summary>
        /// Each parameter maps in order to one section: car, gas system, switch, fuel change,
        /// enrichment, and OBD. All default to Collapsed, so a call with no arguments closes every
        /// section. Passing Visible in position n opens section n alone.
        /// </summary>
        void ChangePanelsVisibility(Visibility vis1 = Visibility.Collapsed,
                             Visibility vis2 = Visibility.Collapsed,
                             Visibility vis3 = Visibility.Collapsed,
                             Visibility vis4 = Visibility.Collapsed,
                             Visibility vis5 = Visibility.Collapsed,
                             Visibility vis6 = Visibility.Collapsed)
        {
            CARSETTINGS.Visibility = vis1;
            GASSYSTEM.Visibility = vis2;
            SWITCHCONFIGURATION.Visibility = vis3;
            FUELCHANGE.Visibility = vis4;
            FUELENRICHMENT.Visibility = vis5;
            OBDCONNECTION.Visibility = vis6;
        }

        private void DockPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is DockPanel)
            {
                DockPanel panel = sender as DockPanel;
                // The match is an exact string comparison. A header whose text matches no label
                // leaves the sections unchanged, but its arrows are still flipped below.
                switch (panel.DataContext.ToString())
                {
                    case "1. АВТОМОБИЛЬ":
                        // Clicking the open section's header closes everything. Otherwise only the
                        // clicked section is opened. For example, with section 2 open, a click on
                        // "4. УСЛОВИЯ ПЕРЕХОДА" shows FUELCHANGE and collapses section 2.
                        if (CARSETTINGS.Visibility == Visibility.Visible)
                        {
                            ChangePanelsVisibility();
                        }
                        else
                        {
                            ChangePanelsVisibility(Visibility.Visible);
                        }
                        break;
                    case "2. ГБО":
                        if (GASSYSTEM.Visibility == Visibility.Visible)
                        {
                            ChangePanelsVisibility();
                        }
                        else
                        {
                            ChangePanelsVisibility(Visibility.Collapsed, Visibility.Visible);
                        }
                        break;
                    case "3. КНОПКА":
                        if (SWITCHCONFIGURATION.Visibility == Visibility.Visible)
                        {
                            ChangePanelsVisibility();
                        }
                        else
                        {
                            ChangePanelsVisibility(Visibility.Collapsed, Visibility.Collapsed, Visibility.Visible);
                        }
                        break;
                    case "4. УСЛОВИЯ ПЕРЕХОДА":
                        if (FUELCHANGE.Visibility == Visibility.Visible)
                        {
                            ChangePanelsVisibility();
                        }
                        else
                        {
                            ChangePanelsVisibility(Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Visible);
                        }
                        break;
                    case "5. ДОБАВКА БЕНЗИНА":
                        if (FUELENRICHMENT.Visibility == Visibility.Visible)
                        {
                            ChangePanelsVisibility();
                        }
                        else
                        {
                            ChangePanelsVisibility(Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Visible);
                        }
                        break;
                    case "6. ОБД СВЯЗЬ":
                        if (OBDCONNECTION.Visibility == Visibility.Visible)
                        {
                            ChangePanelsVisibility();
                        }
                        else
                        {
                            ChangePanelsVisibility(Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Visible);
                        }
                        break;
                }

                // The minus and plus arrows swap on every click, whatever the section's new state
                // is. Hidden rather than Collapsed keeps their layout space, so the header does
                // not shift.
                try
                {
                    var grid = (panel.Children[0] as Grid);
                    //get shapes
                    Path arrowminus = (grid.Children[1]) as Path;
                    Path arrowplus = (grid.Children[2]) as Path;

                    // If the minus arrow is showing, the plus arrow is shown in its place, and the
                    // reverse.
                    if (arrowminus.Visibility == Visibility.Visible)
                    {
                        arrowplus.Visibility = Visibility.Visible;
                        arrowminus.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        arrowplus.Visibility = Visibility.Hidden;
                        arrowminus.Visibility = Visibility.Visible;
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Returns the header to its idle look: a transparent background, with a white ellipse
        /// outline and white arrows.
        /// </summary>
        private void DockPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is DockPanel)
            {
                try
                {
                    DockPanel dp = sender as DockPanel;
                    var grid = (dp.Children[0] as Grid);

                    Ellipse el = (grid.Children[0] as Ellipse);
                    Path arrowminus = (grid.Children[1]) as Path;
                    Path arrowplus = (grid.Children[2]) as Path;

                    // A new brush is made on each leave, so no shared brush is changed.
                    SolidColorBrush b = new SolidColorBrush() { Color = Colors.Transparent };
                    dp.Background = b;
                    SolidColorBrush b1 = new SolidColorBrush() { Color = Colors.White };
                    el.Stroke = b1;
                    arrowminus.Fill = b1;
                    arrowplus.Fill = b1;
                }
                catch { }
            }
        }

        /// <summary>
        /// Gives the header its hover look: the application's AccentColorBrush resource as the
        /// background, with a gray outline and gray arrows. A missing resource or a wrong brush
        /// type ends up in the empty catch.
        /// </summary>
        private void DockPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is DockPanel)
            {
                try
                {
                    DockPanel dp = sender as DockPanel;
                    var grid = (dp.Children[0] as Grid);

                    Ellipse el = (grid.Children[0] as Ellipse);
                    Path arrowminus = (grid.Children[1]) as Path;
                    Path arrowplus = (grid.Children[2]) as Path;

 
                    dp.Background = (SolidColorBrush)Application.Current.Resources["AccentColorBrush"];
                    SolidColorBrush b = new SolidColorBrush() { Color = Colors.Gray };
                    el.Stroke = b;
                    arrowminus.Fill = b;
                    arrowplus.Fill = b;
                }
                catch { }
            }
        }

        /// <summary>
        /// Any change in a header's enabled state collapses all six sections. The arrow glyphs are
        /// not reset.
        /// </summary>
        private void DockPanel_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ChangePanelsVisibility();
        }

        private void ComboBox_Selected(object sender, RoutedEventArgs e)
        {
        }
    }

}
