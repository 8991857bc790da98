using Aura.Core.Common.Interfaces;
using Aura.Core.Models;
using Aura.Core.Services;
using Aura.Installation.Models;
using Aura.Installation.ViewModels;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Modularity;
using Unity;
using Unity.Lifetime;

namespace Aura.Installation
{
    /// <summary>
    /// Prism module of the installation: the driver profile service that the steps, the
    /// oscillograph and the device information go through.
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

        public void Initialize()
        {
            _container.RegisterType<IDriverProfileService, DriverProfileService>(new ContainerControlledLifetimeManager());
            // Built now: its constructor sets DriverProfileService.Instance, which the steps' profile
            // calls use, and loads driver.tdp.
            _container.Resolve<IDriverProfileService>();
            StepViewModel.AutoSave = CustomSettings.GetValue("save_with_enter", true);
        }
    }
}
