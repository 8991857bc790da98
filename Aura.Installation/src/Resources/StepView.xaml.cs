/*
 * A WPF content control that hosts one step: it asks derived views for a StepViewModel, makes it
 * the DataContext, and routes the Save, Stop and Open application commands to the model's write,
 * cancel and show-changes commands. Loaded points the static Widget hooks at this view, loads
 * widgets and runs InitializeCommand, while Unloaded detaches the size handler and runs
 * DeinitializeCommand. Size changes set gauge and fuel widget heights from the new height. Keys
 * write parameters on Enter, or start a device search on Ctrl+C while unconnected. Derived views
 * supply their model by overriding OnCreateViewModel and add teardown through OnUnloaded.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Aura.Comm.Models;
using Aura.Comm.ViewModels;
using Aura.Core.Common;
using Aura.Core.Controls;
using Aura.Core.Extensions;
using Aura.Diagnostic.ViewModels;
using Aura.Installation.ViewModels;
using MahApps.Metro.Controls;
using CommonServiceLocator;

namespace Aura.Installation.Resources
{
    /// <summary>
    /// The size handler caps the width of the Expander found as PART_Gauges; if a template lacks it
    /// or gives another type, the field stays null and that sizing step is skipped.
    /// </summary>
    [TemplatePart(Name = "PART_Gauges", Type = typeof(Expander))]
    [TemplatePart(Name = "PART_ExpanderChanges", Type = typeof(Expander))]
    public class StepView : ContentControl
    {
        #region Fields

        private Expander _gaugesExpander;
        private Expander _changesExpander;

        /// <summary>
        /// Defaults to Visible, and this class never sets it, so only callers, styles or bindings
        /// change it.
        /// </summary>
        public static readonly DependencyProperty ChangesToolbarVisibilityProperty =
            DependencyProperty.Register("ChangesToolbarVisibility", typeof (Visibility), typeof (StepView),
                new PropertyMetadata(Visibility.Visible));

        public Visibility ChangesToolbarVisibility
        {
            get { return (Visibility) GetValue(ChangesToolbarVisibilityProperty); }
            set { SetValue(ChangesToolbarVisibilityProperty, value); }
        }

        public static readonly DependencyProperty GaugesVisibilityProperty =
            DependencyProperty.Register("GaugesVisibility", typeof (Visibility), typeof (StepView),
                new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Reset on each right mouse button press: Visible while Widget.IsEditMode is true,
        /// Collapsed otherwise.
        /// </summary>
        public static readonly DependencyProperty WidgetMenuVisibilityProperty = DependencyProperty.Register(
            "WidgetMenuVisibility", typeof (Visibility), typeof (StepView), new PropertyMetadata(Visibility.Visible));

        public FrameworkElement Gauges
        {
            get { return (FrameworkElement) GetValue(GaugesProperty); }
            set { SetValue(GaugesProperty, value); }
        }

        public Visibility GaugesVisibility
        {
            get { return (Visibility) GetValue(GaugesVisibilityProperty); }
            set { SetValue(GaugesVisibilityProperty, value); }
        }

        public Visibility WidgetMenuVisibility
        {
            get { return (Visibility) GetValue(WidgetMenuVisibilityProperty); }
            set { SetValue(WidgetMenuVisibilityProperty, value); }
        }

        #endregion

        /// <summary>
        /// Registered after its wrapper property; the order does no harm because static field
        /// initializers all run before any instance can call GetValue.
        /// </summary>
        public static readonly DependencyProperty GaugesProperty = DependencyProperty.Register("Gauges",
            typeof (FrameworkElement), typeof (StepView), new PropertyMetadata(null));

        static StepView()
        {
            // Sets typeof(StepView) as the default style key, so theme lookup searches for a style
            // under that key.
            DefaultStyleKeyProperty.OverrideMetadata(typeof (StepView),
                new FrameworkPropertyMetadata(typeof (StepView)));
        }

        public StepView()
        {
            // The default style is the one keyed typeof(StepView) in the application's resources
            // (Themes/Generic.xaml, merged by AURA App.xaml), for the derived step views too: this
            // assembly has no ThemeInfo attribute, which Mono cannot load for the tests.
            SetResourceReference(StyleProperty, typeof(StepView));
            Loaded += StepView_Loaded;
            Unloaded += StepView_Unloaded;

            // Binds to an IsEnabled property of whatever DataContext is in effect, normally the
            // step model assigned below.
            this.SetBinding(IsEnabledProperty, new Binding("IsEnabled"));
            // Command bindings on this control handle routed commands raised inside it: Save maps
            // to WriteParametersCommand, Stop to CancelParametersCommand and Open to
            // ShowViewChangesCommand.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Save, SaveCommandExecute,
                SaveCommandCanExecute));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Stop, CancelCommandExecute,
                CancelCommandExecuteCanExecute));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Open, OpenCommandExecute,
                OpenCommandCanExecute));

            // ViewModel is still null here and has a private setter, so this always calls
            // OnCreateViewModel; the base returns null and the view then uses the DataContext it
            // inherits.
            if (ViewModel == null)
            {
                ViewModel = OnCreateViewModel();
            }

            // Set the view model
            if (ViewModel != null)
            {
                // Simplifies to DataContext != ViewModel, so an already matching DataContext is
                // left as is.
                if (DataContext == null || DataContext != ViewModel)
                {
                    DataContext = ViewModel;                    
                }
            }

            MouseRightButtonDown += StepView_MouseRightButtonDown;

            // Widget.SaveWidgetPosition is static: the most recently constructed StepView owns it
            // until a step is loaded (shown).
            Widget.SaveWidgetPosition = SaveWidgetsPositions;
        }

        private void StepView_Unloaded(object sender, RoutedEventArgs e)
        {
            // Loaded attaches this handler again, so size tracking only runs while the view is in
            // the tree.
            SizeChanged -= StepView_SizeChanged;

            // The as cast binds tighter than ??, so a created model takes precedence and an
            // inherited StepViewModel DataContext is the fallback.
            var viewModel = ViewModel ?? DataContext as StepViewModel;
            if (viewModel != null && viewModel.DeinitializeCommand.CanExecute(null))
            {
                viewModel.DeinitializeCommand.Execute(null);
            }

            // Runs after deinitialization, so overrides see a model that has already been
            // deinitialized.
            OnUnloaded();
        }

        protected virtual void OnUnloaded()
        {
        }

        /// <summary>
        /// Reached through Widget.SaveWidgetPosition; with no model available it does nothing.
        /// </summary>
        public void SaveWidgetsPositions()
        {
            var viewModel = ViewModel ?? DataContext as StepViewModel;
            if (viewModel != null)
            {
                viewModel.SaveWidgets();
            }
        }

        /// <summary>
        /// Copies the current "fuelavg" value into the injector timing model's FrozenFuelAvgValue.
        /// It reads ViewModel directly, so it expects a view that created its own model, and it is
        /// reached through Widget.FreezeFuelValue.
        /// </summary>
        public void FreezeFuelValue()
        {
            var injectorTimingParameterViewModel = ViewModel.DiagnosticViewModels.FirstOrDefault(x => x.Key == "injectortiming") as InjectorTimingParameterViewModel;
            if (injectorTimingParameterViewModel != null)
            {
                injectorTimingParameterViewModel.FrozenFuelAvgValue = ViewModel.DiagnosticViewModels.FirstOrDefault(x => x.Key == "fuelavg").Value;
            }       
        }

        void StepView_Loaded(object sender, RoutedEventArgs e)
        {

            // The shown step takes over the static hooks, so widgets save through its model.
            Widget.SaveWidgetPosition = SaveWidgetsPositions;
            Widget.FreezeFuelValue = FreezeFuelValue;
            
            // Loaded can run again after Unloaded removed this handler, so subscribing here
            // restores it.
            SizeChanged += StepView_SizeChanged;

            // Don't do anything if we're being loaded by the tabcontrol but the tab is not the currently selected tab
            var tabItem = TreeHelper.TryFindParent<TabItem>(this);
            // A step in an unselected tab stops here, after the hooks and size handler are set but
            // before widgets load or the step initializes.
            if (tabItem != null && !tabItem.IsSelected)
            {
                return;
            }
            
            // If we don't have a step view model, stop
            var viewModel = DataContext as StepViewModel;
            if (viewModel == null)
            {
                return;
            }


            try
            {
                // Errors from loading widgets are swallowed, so the key binding and initialization
                // below still happen.
                viewModel.LoadWidgets();
            }
            catch(Exception)
            {

            }

            
            // Add the key block
            if (InputBindings.Count == 0)
            {
                // Added only while InputBindings is empty, so repeated loads keep a single F12
                // binding, tied to the model present at the first load.
                InputBindings.Add(new KeyBinding(viewModel.WriteParametersCommand, new KeyGesture(Key.F12)));
            }

            // Load the step
            if (viewModel.InitializeCommand.CanExecute(null))
            {
                // Runs on every load of a selected step, including a reload after Unloaded has
                // deinitialized it.
                viewModel.InitializeCommand.Execute(null);
            }

           
        }

        #region StepView construction

        /// <summary>
        /// Keeps a clicked item checked: when a click unchecks an already checked item, this sets
        /// it back, so a click never leaves it unchecked.
        /// </summary>
        private void MenuitemClick(object sender, RoutedEventArgs e)
        {
            var menuItem = e.OriginalSource as MenuItem;
            if (menuItem == null)
            {
                return;
            }

            if (!menuItem.IsChecked)
            {
                menuItem.IsChecked = true;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            SizeChanged += StepView_SizeChanged;

            // Get the control templates
            _gaugesExpander = GetTemplateChild("PART_Gauges") as Expander;
            _changesExpander = GetTemplateChild("PART_ExpanderChanges") as Expander;
    
        }

        private void StepView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // In the designer there is no running application window or step model, so sizing is
            // skipped.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            try
            {
                // An InvalidCastException for a non-Metro main window or a null
                // Application.Current goes to the catch, which sets a font size of 20; a null
                // MainWindow casts to null and is skipped.
                var window = (MetroWindow) Application.Current.MainWindow;
                if (window != null) AppView.Instance.FontS = window.FontSize;                
            }
            catch
            {
                AppView.Instance.FontS = 20;
            }

            // Determine change size of the gauges and fonts
            if (_gaugesExpander != null)
            {
                if (e != null && ViewModel != null)
                {
                    // The threshold is strict: a height of 800 gives diagnostic widgets a height
                    // of 70, while exactly 750 gives 60. MaxWidth is 200 on every branch.
                    if (e.NewSize.Height > 750)
                    {
                        _gaugesExpander.MaxWidth = 200;

                        // A view without a model skips this sizing through the check above.
                        ViewModel.DiagnosticViewModels.ForEach(x =>
                        {
                            x.MainWidgetsHeight = 70;
                        });

                    }
                    else
                    {
                        _gaugesExpander.MaxWidth = 200;
                        ViewModel.DiagnosticViewModels.ForEach(x =>
                        {
                            x.MainWidgetsHeight =  60;
                        });
                    }
                }
                else
                {
                    _gaugesExpander.MaxWidth = 200;

                }
            }

            try
            {
                if (e != null && ViewModel != null)
                {
                    var injectorTimingParameterViewModel = ViewModel.DiagnosticViewModels.FirstOrDefault(x => x.Key == "injectortiming") as InjectorTimingParameterViewModel;
                    if (injectorTimingParameterViewModel != null)
                    {
                        if (e.NewSize.Height > 750)
                        {
                            // A current value below 90 counts as the small size and keeps that
                            // size at the new scale. At height 800, 60 becomes 70 and 90 becomes
                            // 110; at height 700, 70 becomes 60 and 110 becomes 90.
                            injectorTimingParameterViewModel.FuelWidgetHeight = injectorTimingParameterViewModel.FuelWidgetHeight < 90 ? 70 : 110;
                        }
                        else
                        {
                            injectorTimingParameterViewModel.FuelWidgetHeight = injectorTimingParameterViewModel.FuelWidgetHeight < 90 ? 60 : 90;
                        }
                    }
                }
            }
            catch
            {
            }
        }

       

        /// <summary>
        /// Set only in the constructor, from OnCreateViewModel.
        /// </summary>
        public StepViewModel ViewModel { get; private set; }

        protected virtual StepViewModel OnCreateViewModel()
        {
            return null;
        }

        #endregion

        void StepView_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Runs on each right-click, before any context menu opens, so the menu follows the
            // current edit mode.
            WidgetMenuVisibility = Widget.IsEditMode
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Checks the live key state, left Ctrl only, rather than e.Key. Any exception,
            // including a null ViewModel or a failed service lookup, is swallowed.
            if (Keyboard.IsKeyDown(Key.C) && Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                try
                {
                    var task = ServiceLocator.Current.GetInstance<SearchDeviceTask>();
                    if (!ViewModel.EcuControlService.IsConnected)
                    {
                        task.Execute();
                    }
                }
                catch (Exception)
                {
                    
                }
               
            }
            // Enter writes parameters only when the model is dirty and the event came from a
            // NumericUpDown or RepeatButton; Handled stops further handling of that Enter.
            if (ViewModel != null && ViewModel.IsDirty && e.Key == Key.Return)
            {
                var element = e.Source as NumericUpDown;
                if (element != null)
                {
                    if (ViewModel.WriteParametersCommand.CanExecute(null))
                    {
                        ViewModel.WriteParametersCommand.Execute(null);
                        e.Handled = true;
                    }
                }

                if (e.Source is RepeatButton)
                {
                    if (ViewModel.WriteParametersCommand.CanExecute(null))
                    {
                        ViewModel.WriteParametersCommand.Execute(null);
                        e.Handled = true;
                    }
                }
            }
        }

        #region Command Handlers

        #region Cancel Command

        private void CancelCommandExecuteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel != null)
            {
                // Without a model, e.CanExecute keeps its default of false, so the routed Stop
                // command stays disabled; the same holds for Save and Open below.
                e.CanExecute = ViewModel.CancelParametersCommand.CanExecute(e);
            }
        }

        private void CancelCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            if (ViewModel != null)
            {
                ViewModel.CancelParametersCommand.Execute(e);
            }
        }

        #endregion

        #region Save Command

        private void SaveCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel != null)
            {
                e.CanExecute = ViewModel.WriteParametersCommand.CanExecute(e);
            }
        }

        private void SaveCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            if (ViewModel != null)
            {
                ViewModel.WriteParametersCommand.Execute(e);
            }
        }

        #endregion

        #region View Changes

        private void OpenCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel != null)
            {
                e.CanExecute = ViewModel.ShowViewChangesCommand.CanExecute(e);
            }
        }

        private void OpenCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            if (ViewModel != null)
            {
                ViewModel.ShowViewChangesCommand.Execute(e);
            }
        }    
        
        #endregion

        #endregion
    }
}
