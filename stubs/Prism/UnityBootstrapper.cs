// Stand-in for Prism 4's Unity bootstrapper: fills the module catalog, makes the container with
// Prism's services, points the service locator at it, creates and shows the shell, then creates
// and initializes each module in catalog order.
namespace Microsoft.Practices.Prism.UnityExtensions
{
    using System;
    using System.Windows;
    using CommonServiceLocator;
    using Microsoft.Practices.Prism.Events;
    using Microsoft.Practices.Prism.Modularity;
    using Microsoft.Practices.Prism.Regions;
    using Unity;
    using Unity.Lifetime;

    public abstract class UnityBootstrapper
    {
        protected IUnityContainer Container { get; private set; }

        protected DependencyObject Shell { get; private set; }

        protected ModuleCatalog ModuleCatalog { get; private set; }

        public void Run()
        {
            ModuleCatalog = new ModuleCatalog();
            ConfigureModuleCatalog();
            Container = new UnityContainer();
            ConfigureContainer();
            ConfigureServiceLocator();
            Shell = CreateShell();
            if (Shell != null)
            {
                InitializeShell();
            }

            InitializeModules();
        }

        protected virtual void ConfigureModuleCatalog()
        {
        }

        protected virtual void ConfigureContainer()
        {
            // This stub registers only these two services, whereas Prism also registers the module
            // manager, the logger and other services.
            Container.RegisterType<IRegionManager, RegionManager>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IEventAggregator, EventAggregator>(new ContainerControlledLifetimeManager());
        }

        protected virtual void ConfigureServiceLocator()
        {
            var locator = new UnityServiceLocatorAdapter(Container);
            ServiceLocator.SetLocatorProvider(() => locator);
        }

        protected abstract DependencyObject CreateShell();

        protected virtual void InitializeShell()
        {
        }

        protected virtual void InitializeModules()
        {
            foreach (var moduleInfo in ModuleCatalog.Modules)
            {
                // This stub resolves and initializes the modules in catalog order, whereas Prism
                // hands them to its module manager, which also honours module dependencies.
                var module = (IModule)Container.Resolve(Type.GetType(moduleInfo.ModuleType, true));
                module.Initialize();
            }
        }
    }
}
