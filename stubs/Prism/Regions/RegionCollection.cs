// Stand-in for Prism's region manager: the regions of the application by name, the views registered for a region, and the XAML attached properties that create regions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using CommonServiceLocator;

namespace Prism.Regions
{
    public interface IRegionCollection : IEnumerable<IRegion>, INotifyCollectionChanged
    {
        IRegion this[string regionName] { get; }

        void Add(IRegion region);

        bool Remove(string regionName);

        bool ContainsRegionWithName(string regionName);
    }

    public interface IRegionManager
    {
        IRegionCollection Regions { get; }

        IRegionManager RegisterViewWithRegion(string regionName, Type viewType);

        void RequestNavigate(string regionName, string source);
    }

    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty =
            DependencyProperty.RegisterAttached("RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

        public static readonly DependencyProperty RegionManagerProperty =
            DependencyProperty.RegisterAttached("RegionManager", typeof(IRegionManager), typeof(RegionManager), new PropertyMetadata(null));

        /// <summary>
        /// Elements named as regions in XAML whose region is not yet made, because no region
        /// manager was found above them when they were named.
        /// </summary>
        private static readonly List<WeakReference> pendingRegionTargets = new List<WeakReference>();

        /// <summary>
        /// Registrations are kept per manager in this stub and added by the manager itself; in
        /// Prism they go to the shared IRegionViewRegistry, and each region's
        /// AutoPopulateRegionBehavior adds the registered views.
        /// </summary>
        private readonly Dictionary<string, List<Type>> registeredViews = new Dictionary<string, List<Type>>();

        public RegionManager()
        {
            Regions = new RegionCollection(this);
        }

        public IRegionCollection Regions { get; }

        public static string GetRegionName(DependencyObject regionTarget) => (string)regionTarget.GetValue(RegionNameProperty);

        public static void SetRegionName(DependencyObject regionTarget, string regionName) => regionTarget.SetValue(RegionNameProperty, regionName);

        public static IRegionManager GetRegionManager(DependencyObject target) => (IRegionManager)target.GetValue(RegionManagerProperty);

        public static void SetRegionManager(DependencyObject target, IRegionManager value) => target.SetValue(RegionManagerProperty, value);

        /// <summary>
        /// Makes the regions of the elements named in XAML that have reached a region manager
        /// since.
        /// </summary>
        public static void UpdateRegions()
        {
            // Prism raises its UpdatingRegions event here and wraps a failure in
            // UpdateRegionsException; this stub walks its own pending list instead, lets an
            // exception from region creation propagate as it is, and keeps the failing element
            // pending.
            WeakReference[] pending;
            lock (pendingRegionTargets)
            {
                pendingRegionTargets.RemoveAll(r => !r.IsAlive);
                pending = pendingRegionTargets.ToArray();
            }

            foreach (var reference in pending)
            {
                if (reference.Target is DependencyObject target && RegionCreation.TryCreateRegion(target))
                {
                    lock (pendingRegionTargets)
                        pendingRegionTargets.Remove(reference);
                }
            }
        }

        private static void OnRegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
                return;

            lock (pendingRegionTargets)
                pendingRegionTargets.Add(new WeakReference(d));

            RegionCreation.WatchLoaded(d);
        }

        /// <summary>
        /// The views are made through the service locator when the region is added, or at once
        /// if it is already there.
        /// </summary>
        public IRegionManager RegisterViewWithRegion(string regionName, Type viewType)
        {
            if (!registeredViews.TryGetValue(regionName, out var viewTypes))
                registeredViews[regionName] = viewTypes = new List<Type>();

            viewTypes.Add(viewType ?? throw new ArgumentNullException(nameof(viewType)));

            if (Regions.ContainsRegionWithName(regionName))
                Regions[regionName].Add(ServiceLocator.Current.GetInstance(viewType));

            return this;
        }

        /// <summary>
        /// Nothing happens when no region of that name exists.
        /// </summary>
        public void RequestNavigate(string regionName, string source)
        {
            if (Regions.ContainsRegionWithName(regionName))
                Regions[regionName].RequestNavigate(source);
        }

        private void OnRegionAdded(IRegion region)
        {
            // IRegion has no RegionManager property in this stub, so only a Region learns its
            // manager; in Prism every region added to the collection gets it.
            if (region is Region ownRegion)
                ownRegion.RegionManager = this;

            if (registeredViews.TryGetValue(region.Name, out var viewTypes))
            {
                foreach (var viewType in viewTypes)
                    region.Add(ServiceLocator.Current.GetInstance(viewType));
            }
        }

        private sealed class RegionCollection : IRegionCollection
        {
            private readonly RegionManager regionManager;
            private readonly List<IRegion> regions = new List<IRegion>();

            public RegionCollection(RegionManager regionManager)
            {
                this.regionManager = regionManager;
            }

            public event NotifyCollectionChangedEventHandler CollectionChanged;

            public IRegion this[string regionName]
            {
                get
                {
                    UpdateRegions();
                    return regions.FirstOrDefault(r => r.Name == regionName)
                        ?? throw new KeyNotFoundException($"The region manager does not contain the region '{regionName}'.");
                }
            }

            public void Add(IRegion region)
            {
                if (region?.Name == null)
                    throw new InvalidOperationException("A region needs a name to be added.");

                if (regions.Any(r => r.Name == region.Name))
                    throw new ArgumentException($"Region '{region.Name}' is already registered.", nameof(region));

                regions.Add(region);
                regionManager.OnRegionAdded(region);
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, region));
            }

            public bool Remove(string regionName)
            {
                var region = regions.FirstOrDefault(r => r.Name == regionName);
                if (region == null)
                    return false;

                regions.Remove(region);
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, region));
                return true;
            }

            public bool ContainsRegionWithName(string regionName)
            {
                UpdateRegions();
                return regions.Any(r => r.Name == regionName);
            }

            public IEnumerator<IRegion> GetEnumerator()
            {
                UpdateRegions();
                return regions.ToList().GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }
}
