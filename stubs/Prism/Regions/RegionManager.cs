// Stand-in for Prism written for this project: the region manager and the RegionName attached property.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Prism.Regions
{
    /// <summary>
    /// Keeps the regions by name. Regions appear when RegionManager.RegionName is set on a
    /// ContentControl or ItemsControl; they go to the one shared instance (the bootstrapper
    /// registers that instance in the container). A region appearing again under the same name
    /// replaces the former one. When a region appears, the views registered for its name are
    /// created and added, then the navigation requests queued for it are carried out.
    /// </summary>
    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

        private static RegionManager _default;

        private readonly RegionCollection _regions = new RegionCollection();
        private readonly Dictionary<string, List<Type>> _registeredViews = new Dictionary<string, List<Type>>();
        private readonly Dictionary<string, List<KeyValuePair<string, NavigationParameters>>> _pendingNavigation =
            new Dictionary<string, List<KeyValuePair<string, NavigationParameters>>>();

        /// <summary>
        /// The shared instance regions from XAML register with.
        /// </summary>
        internal static RegionManager Default => _default ?? (_default = new RegionManager());

        /// <summary>
        /// Builds views; the bootstrapper sets it to the container's Resolve.
        /// </summary>
        internal static Func<Type, object> ViewFactory { get; set; } = Activator.CreateInstance;

        /// <summary>
        /// Navigation names given by UnityExtensions.RegisterTypeForNavigation.
        /// </summary>
        internal static Dictionary<string, Type> NavigationTargets { get; } = new Dictionary<string, Type>();

        public IRegionCollection Regions => _regions;

        public static string GetRegionName(DependencyObject regionTarget) => (string)regionTarget.GetValue(RegionNameProperty);

        public static void SetRegionName(DependencyObject regionTarget, string regionName) => regionTarget.SetValue(RegionNameProperty, regionName);

        public IRegionManager RegisterViewWithRegion(string regionName, Type viewType)
        {
            if (viewType == null)
            {
                throw new ArgumentNullException(nameof(viewType));
            }
            if (!_registeredViews.TryGetValue(regionName, out var types))
            {
                _registeredViews[regionName] = types = new List<Type>();
            }
            types.Add(viewType);
            if (_regions.TryGet(regionName, out var region))
            {
                region.Add(ViewFactory(viewType));
            }
            return this;
        }

        public void RequestNavigate(string regionName, string source) => RequestNavigate(regionName, source, null);

        public void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters)
        {
            if (_regions.TryGet(regionName, out var region))
            {
                region.NavigationService.RequestNavigate(source, navigationParameters);
                return;
            }
            // When the region does not exist yet, this stub queues the request, and AddRegion
            // carries it out once the region appears. Prism instead reports a failed navigation
            // result to the callback and drops the request.
            if (!_pendingNavigation.TryGetValue(regionName, out var queue))
            {
                _pendingNavigation[regionName] = queue = new List<KeyValuePair<string, NavigationParameters>>();
            }
            queue.Add(new KeyValuePair<string, NavigationParameters>(source, navigationParameters));
        }

        internal void AddRegion(Region region)
        {
            _regions.Set(region);
            if (_registeredViews.TryGetValue(region.Name, out var types))
            {
                foreach (var type in types.ToList())
                {
                    region.Add(ViewFactory(type));
                }
            }
            if (_pendingNavigation.TryGetValue(region.Name, out var queue))
            {
                _pendingNavigation.Remove(region.Name);
                foreach (var request in queue)
                {
                    region.NavigationService.RequestNavigate(request.Key, request.Value);
                }
            }
        }

        private static void OnRegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var name = e.NewValue as string;
            if (string.IsNullOrEmpty(name) || DesignerProperties.GetIsInDesignMode(d))
            {
                return;
            }
            if (!(d is ContentControl) && !(d is ItemsControl))
            {
                throw new InvalidOperationException("RegionName can only be set on a ContentControl or an ItemsControl.");
            }
            Default.AddRegion(new Region(name, (Control)d));
        }

        private sealed class RegionCollection : IRegionCollection
        {
            private readonly Dictionary<string, IRegion> _regions = new Dictionary<string, IRegion>();

            public IRegion this[string regionName]
            {
                get
                {
                    if (string.IsNullOrEmpty(regionName))
                    {
                        throw new ArgumentException("A region name is required.", nameof(regionName));
                    }
                    if (!_regions.TryGetValue(regionName, out var region))
                    {
                        throw new KeyNotFoundException("The region manager does not contain the " + regionName + " region.");
                    }
                    return region;
                }
            }

            public bool TryGet(string regionName, out IRegion region) => _regions.TryGetValue(regionName ?? "", out region);

            /// <summary>
            /// A second region with the same name silently replaces the first here, unlike Prism,
            /// whose region collection throws ArgumentException when the name is already
            /// registered.
            /// </summary>
            public void Set(IRegion region) => _regions[region.Name] = region;

            public IEnumerator<IRegion> GetEnumerator() => _regions.Values.ToList().GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }
}
