/*
 * Registers the live-value screens with Prism at start-up. Initialize gives the oscillograph and
 * the dashboard model single-instance lifetimes, adds a dashboard button to the navigation region
 * and two Window-menu items, and then opens the window saved as default_window. The menu items and
 * that start-up choice both go through SwitchWindowCommandExecute. It parses a numeric code and,
 * on the UI thread, either shows the dashboard through ShowDiagnosticView or runs the dashboard
 * model's ViewGraphCommand.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Aura.Core;
using Aura.Core.Attached;
using Aura.Core.Common.Interfaces;
using Aura.Core.Models;
using Aura.Core.MVVM;
using Aura.Core.Services;
using Aura.Diagnostic.Resources;
using Aura.Diagnostic.ViewModels;
using Aura.Diagnostic.Views;
using CommonServiceLocator;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Unity;
using Unity.Lifetime;

namespace Aura.Diagnostic
{
    /// <summary>
    /// Prism module of the live values: the diagnostic dashboard (navigation button and Window
    /// menu) and the oscillograph (Window menu, through the dashboard's ViewGraphCommand).
    /// </summary>
    public class DiagnosticModule : IModule
    {
        private readonly IRegionManager _regionManager;
        private readonly ILogService _logService;
        private readonly IUnityContainer _container;

        public DiagnosticModule(IRegionManager regionManager, ILogService logService, IUnityContainer container)
        {
            _regionManager = regionManager;
            _logService = logService;
            _container = container;
        }

        public ICommand ShowDiagnosticViewCommand { get; private set; }

        public void Initialize()
        {
            // Single instances: ViewGraphCommand prepares and shows the one oscillograph, and only
            // one dashboard model subscribes to the poll.
            _container.RegisterType<OscillographView>(new ContainerControlledLifetimeManager());
            _container.RegisterType<OscillographViewModel>(new ContainerControlledLifetimeManager());
            _container.RegisterType<DiagnosticViewModel>(new ContainerControlledLifetimeManager());

            // The command is created before the button, so the button gets a non-null Command.
            ShowDiagnosticViewCommand = new DelegateCommand(x => ShowDiagnosticView());
            var diagnosticButton = new Button
            {
                Command = ShowDiagnosticViewCommand,
                Content = Strings.Diagnostic,
                ToolTip = Strings.DiagnosticTooltip
            };
            ControlImage.SetImage(diagnosticButton, BitmapFrame.Create(new Uri("pack://application:,,,/Aura.Diagnostic;component/Resources/Images/diagnostic_icon.png", UriKind.RelativeOrAbsolute)));
            // Prism calls this factory when it fills the region; it returns the same button each
            // time.
            _regionManager.RegisterViewWithRegion(RegionNames.NavigationRegion, () => diagnosticButton);

            // Codes 21 and 22 are the "first loaded window" choices of the settings screen.
            var windowMenu = ServiceLocator.Current.GetInstance<IMenuService>().GetMenuItem(Strings.Window);
            windowMenu.Items.Add(new MenuItem { Header = Strings.Diagnostic, CommandParameter = "21", Command = new AsyncCommand(SwitchWindowCommandExecute, x => true, null), Tag = "diagnostic" });
            windowMenu.Items.Add(new MenuItem { Header = Strings.UOscilloscope, CommandParameter = "22", Command = new AsyncCommand(SwitchWindowCommandExecute, x => true, null), Tag = "oscillograph" });
            // Runs only after both menu items exist. A missing setting, or any code other than 21
            // or 22, does nothing here; code 13, for example, is handled by the installation
            // module.
            SwitchWindowCommandExecute(CustomSettings.GetValue<string>("default_window", null));
        }

        private void ShowDiagnosticView()
        {
            try
            {
                if (_regionManager.Regions[RegionNames.MainRegion].ActiveViews.Any(x => x is DiagnosticView))
                {
                    return;
                }

                // A dashboard that is already in the region but not active is reused, so this path
                // never adds a second one. A new one is resolved only the first time.
                var view = _regionManager.Regions[RegionNames.MainRegion].Views.OfType<DiagnosticView>().FirstOrDefault();
                if (view == null)
                {
                    view = ServiceLocator.Current.GetInstance<DiagnosticView>();
                    _regionManager.AddToRegion(RegionNames.MainRegion, view);
                }
                _regionManager.Regions[RegionNames.MainRegion].Activate(view);
            }
            catch (Exception ex)
            {
                // Any failure is logged and not rethrown, so a button or menu click never leaves
                // an exception for its caller.
                _logService.WriteErrorLog(ex);
            }
        }

        private void SwitchWindowCommandExecute(object obj)
        {
            int i;
            // For example, "21" parses to 21; null (no default_window setting) or non-numeric text
            // returns at once.
            if (obj == null || !int.TryParse(obj.ToString(), out i))
            {
                return;
            }

            // The handler may be called off the UI thread, and views must be touched on it. Invoke
            // also waits until the view is shown.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (i == 21)
                {
                    ShowDiagnosticView();
                }
                else if (i == 22)
                {
                    // The container returns the same single DiagnosticViewModel that the dashboard
                    // view is built with, so the graph command acts on the dashboard's own model.
                    ServiceLocator.Current.GetInstance<DiagnosticViewModel>().ViewGraphCommand.Execute(null);
                }
            }));
        }
    }
}
