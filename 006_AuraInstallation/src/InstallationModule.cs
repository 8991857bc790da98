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
using Aura.Installation.Models;
using Aura.Installation.Resources;
using Aura.Installation.ViewModels;
using Aura.Installation.ViewModels.Steps;
using Aura.Installation.Views;
using CommonServiceLocator;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Modularity;
using Unity;
using Unity.Lifetime;

namespace Aura.Installation
{
    /// <summary>
    /// Prism module of the installation: the driver profile service that the steps, the
    /// oscillograph and the device information go through, and the installation wizard
    /// (navigation button and Window menu).
    /// </summary>
    public class InstallationModule : IModule
    {
        private readonly IRegionManager _regionManager;
        private readonly ILogService _logService;
        private readonly IUnityContainer _container;

        public InstallationModule(IRegionManager regionManager, ILogService logService, IUnityContainer container)
        {
            _regionManager = regionManager;
            _logService = logService;
            _container = container;
        }

        public ICommand ShowInstallationViewCommand { get; private set; }

        public void Initialize()
        {
            _container.RegisterType<IDriverProfileService, DriverProfileService>(new ContainerControlledLifetimeManager());
            // Built now: its constructor sets DriverProfileService.Instance, which the steps' profile
            // calls use, and loads driver.tdp.
            _container.Resolve<IDriverProfileService>();
            StepViewModel.AutoSave = CustomSettings.GetValue("save_with_enter", true);

            // The configuration step talks to CorrectionViewModel.Instance; a view resolving the
            // correction step from the container gets that same object (built on first use).
            _container.RegisterFactory<CorrectionViewModel>(x => CorrectionViewModel.Instance);

            // A click on a gauge of the auto calibration step opens the diagnostic screen.
            Views.Steps.AutoCalibrationView.ShowDiagnoseView = () =>
            {
                var view = _regionManager.Regions[RegionNames.MainRegion].Views.OfType<Diagnostic.Views.DiagnosticView>().FirstOrDefault()
                           ?? ServiceLocator.Current.GetInstance<Diagnostic.Views.DiagnosticView>();
                _regionManager.AddToRegion(RegionNames.MainRegion, view);
                _regionManager.Regions[RegionNames.MainRegion].Activate(view);
                return true;
            };

            ShowInstallationViewCommand = new DelegateCommand(x => ShowInstallationView());
            var installationButton = new Button
            {
                Command = ShowInstallationViewCommand,
                Content = Strings.Installation,
                ToolTip = Strings.InstallationTooltip
            };
            ControlImage.SetImage(installationButton, BitmapFrame.Create(new Uri("pack://application:,,,/Aura.Installation;component/Resources/Images/installation_icon.png", UriKind.RelativeOrAbsolute)));
            _regionManager.RegisterViewWithRegion(RegionNames.NavigationRegion, () => installationButton);

            // Code 11 opens the wizard, 12 its correction step. Both tags are left out of the
            // settings screen's "first loaded window" choices (AURA WindowsList).
            var windowMenu = ServiceLocator.Current.GetInstance<IMenuService>().GetMenuItem(Strings.Window);
            windowMenu.Items.Add(new MenuItem { Header = Strings.Installation, CommandParameter = "11", Command = new AsyncCommand(SwitchWindowCommandExecute, x => true, null), Tag = "installation" });
            windowMenu.Items.Add(new MenuItem { Header = Strings.CorrectionStep, CommandParameter = "12", Command = new AsyncCommand(SwitchWindowCommandExecute, x => true, null), Tag = "correction" });
        }

        /// <summary>
        /// Adds the wizard to the main region, or shows the one already there; returns it.
        /// </summary>
        private InstallationView ShowInstallationView()
        {
            try
            {
                var region = _regionManager.Regions[RegionNames.MainRegion];
                var view = region.Views.OfType<InstallationView>().FirstOrDefault();
                if (view == null)
                {
                    view = ServiceLocator.Current.GetInstance<InstallationView>();
                    _regionManager.AddToRegion(RegionNames.MainRegion, view);
                }

                region.Activate(view);
                return view;
            }
            catch (Exception ex)
            {
                _logService.WriteErrorLog(ex);
                return null;
            }
        }

        private void SwitchWindowCommandExecute(object obj)
        {
            int i;
            if (obj == null || !int.TryParse(obj.ToString(), out i))
            {
                return;
            }

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                var view = ShowInstallationView();
                if (i == 12 && view != null)
                {
                    var step = view.TabControl.Items.OfType<TabItem>().FirstOrDefault(x => Equals(x.Header, Strings.CorrectionStep));
                    if (step != null)
                    {
                        view.TabControl.SelectedItem = step;
                    }
                }
            }));
        }
    }
}
