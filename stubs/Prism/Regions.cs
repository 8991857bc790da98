// Stand-in for Prism 4 regions: a region manager that holds named regions, and regions that hold
// views and keep at most one of them active, shown in the control that hosts the region.
namespace Microsoft.Practices.Prism.Regions
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    public interface IRegion
    {
        IEnumerable<object> Views { get; }

        IEnumerable<object> ActiveViews { get; }

        IRegionManager Add(object view);

        void Remove(object view);

        void Activate(object view);
    }

    public interface IRegionManager
    {
        IRegionCollection Regions { get; }
    }

    public interface IRegionCollection
    {
        IRegion this[string regionName] { get; }
    }

    /// <summary>
    /// A region bound to the control that hosts it: a ContentControl shows the active view, an
    /// ItemsControl shows every view.
    /// </summary>
    public class Region : IRegion
    {
        private readonly ObservableCollection<object> _views = new ObservableCollection<object>();
        private readonly RegionManager _regionManager;
        private object _activeView;
        private DependencyObject _host;

        public Region(RegionManager regionManager)
        {
            _regionManager = regionManager;
        }

        public IEnumerable<object> Views => _views;

        /// <summary>
        /// At most one view is active in this stub, whatever control hosts the region, whereas in
        /// Prism a region on an ItemsControl counts every view as active.
        /// </summary>
        public IEnumerable<object> ActiveViews => _activeView == null ? Enumerable.Empty<object>() : new[] { _activeView };

        public IRegionManager Add(object view)
        {
            // This stub ignores a view that is already in the region, whereas Prism's Region.Add
            // throws InvalidOperationException for it.
            if (!_views.Contains(view))
            {
                _views.Add(view);
            }

            if (_host is ContentControl && _activeView == null)
            {
                Activate(view);
            }

            return _regionManager;
        }

        public void Remove(object view)
        {
            // This stub ignores a view that is not in the region, whereas Prism's Region.Remove
            // throws ArgumentException.
            _views.Remove(view);
            if (ReferenceEquals(_activeView, view))
            {
                _activeView = null;
                UpdateHost();
            }
        }

        public void Activate(object view)
        {
            if (!_views.Contains(view))
            {
                throw new ArgumentException("The view is not in the region");
            }

            _activeView = view;
            UpdateHost();
        }

        internal void Attach(DependencyObject host)
        {
            _host = host;
            var itemsControl = host as ItemsControl;
            if (itemsControl != null)
            {
                itemsControl.ItemsSource = _views;
            }

            if (host is ContentControl && _activeView == null && _views.Count > 0)
            {
                _activeView = _views[0];
            }

            UpdateHost();
        }

        private void UpdateHost()
        {
            var contentControl = _host as ContentControl;
            if (contentControl != null)
            {
                contentControl.Content = _activeView;
            }
        }
    }

    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

        private static readonly Dictionary<string, DependencyObject> PendingHosts = new Dictionary<string, DependencyObject>();
        private static readonly Dictionary<string, List<Func<object>>> RegisteredViews = new Dictionary<string, List<Func<object>>>();
        private static RegionManager _current;
        private readonly RegionCollection _regions;

        public RegionManager()
        {
            _regions = new RegionCollection(this);
            _current = this;
            foreach (var pending in PendingHosts.ToList())
            {
                ((Region)_regions[pending.Key]).Attach(pending.Value);
            }
        }

        public IRegionCollection Regions => _regions;

        public static void SetRegionName(DependencyObject regionTarget, string regionName)
        {
            regionTarget.SetValue(RegionNameProperty, regionName);
        }

        public static string GetRegionName(DependencyObject regionTarget)
        {
            return (string)regionTarget.GetValue(RegionNameProperty);
        }

        private static void OnRegionNameChanged(DependencyObject host, DependencyPropertyChangedEventArgs e)
        {
            var name = (string)e.NewValue;
            if (name == null)
            {
                return;
            }

            PendingHosts[name] = host;
            if (_current != null)
            {
                ((Region)_current._regions[name]).Attach(host);
            }
        }

        internal void RegisterViewWithRegion(string regionName, Func<object> getContent)
        {
            List<Func<object>> list;
            if (!RegisteredViews.TryGetValue(regionName, out list))
            {
                RegisteredViews[regionName] = list = new List<Func<object>>();
            }

            list.Add(getContent);
            if (_regions.Contains(regionName))
            {
                _regions[regionName].Add(getContent());
            }
        }

        private class RegionCollection : IRegionCollection
        {
            private readonly Dictionary<string, Region> _items = new Dictionary<string, Region>();
            private readonly RegionManager _owner;

            public RegionCollection(RegionManager owner)
            {
                _owner = owner;
            }

            public bool Contains(string regionName) => _items.ContainsKey(regionName);

            /// <summary>
            /// A region is made on first use, and then receives the views registered for its name.
            /// </summary>
            public IRegion this[string regionName]
            {
                get
                {
                    Region region;
                    // This stub makes a new region for an unknown name, whereas Prism's region
                    // collection throws KeyNotFoundException for a name it does not hold.
                    if (!_items.TryGetValue(regionName, out region))
                    {
                        _items[regionName] = region = new Region(_owner);
                        List<Func<object>> registered;
                        if (RegisteredViews.TryGetValue(regionName, out registered))
                        {
                            registered.ForEach(x => region.Add(x()));
                        }
                    }

                    return region;
                }
            }
        }
    }

    public static class RegionManagerExtensions
    {
        public static IRegionManager RegisterViewWithRegion(this IRegionManager regionManager, string regionName, Type viewType)
        {
            return regionManager.RegisterViewWithRegion(regionName, () => CommonServiceLocator.ServiceLocator.Current.GetInstance(viewType));
        }

        public static IRegionManager RegisterViewWithRegion(this IRegionManager regionManager, string regionName, Func<object> getContentDelegate)
        {
            ((RegionManager)regionManager).RegisterViewWithRegion(regionName, getContentDelegate);
            return regionManager;
        }

        public static IRegionManager AddToRegion(this IRegionManager regionManager, string regionName, object view)
        {
            return regionManager.Regions[regionName].Add(view);
        }
    }
}
