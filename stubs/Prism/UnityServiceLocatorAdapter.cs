// Stand-in for Prism 4's Unity service locator adapter: the service locator answers from the
// Unity container.
namespace Microsoft.Practices.Prism.UnityExtensions
{
    using System;
    using System.Collections.Generic;
    using CommonServiceLocator;
    using Unity;

    public class UnityServiceLocatorAdapter : ServiceLocatorImplBase
    {
        private readonly IUnityContainer _container;

        public UnityServiceLocatorAdapter(IUnityContainer container)
        {
            _container = container;
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            return _container.Resolve(serviceType, key);
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return _container.ResolveAll(serviceType);
        }
    }
}
