// Stand-in for Prism's region adapters: make the region of a ContentControl, Selector or ItemsControl named as a region in XAML, and show the region's views in it.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using CommonServiceLocator;

namespace Prism.Regions
{
    public interface IRegionAdapter
    {
        IRegion Initialize(object regionTarget, string regionName);
    }

    public class RegionAdapterMappings
    {
        private readonly Dictionary<Type, IRegionAdapter> mappings = new Dictionary<Type, IRegionAdapter>();

        public void RegisterMapping(Type controlType, IRegionAdapter adapter)
        {
            mappings.Add(controlType, adapter);
        }

        /// <summary>
        /// The adapter of the control's type or of its nearest base type that has one.
        /// </summary>
        public IRegionAdapter GetMapping(Type controlType)
        {
            for (var type = controlType; type != null; type = type.BaseType)
            {
                if (mappings.TryGetValue(type, out var adapter))
                    return adapter;
            }

            throw new KeyNotFoundException($"No region adapter is registered for {controlType}.");
        }
    }

    public abstract class RegionAdapterBase<T> : IRegionAdapter where T : class
    {
        protected RegionAdapterBase(IRegionBehaviorFactory regionBehaviorFactory)
        {
            RegionBehaviorFactory = regionBehaviorFactory;
        }

        protected IRegionBehaviorFactory RegionBehaviorFactory { get; }

        public IRegion Initialize(object regionTarget, string regionName)
        {
            var region = CreateRegion();
            region.Name = regionName;
            Adapt(region, (T)regionTarget);

            foreach (var key in RegionBehaviorFactory)
            {
                if (!region.Behaviors.ContainsKey(key))
                    region.Behaviors.Add(key, RegionBehaviorFactory.CreateFromKey(key));
            }

            return region;
        }

        protected abstract void Adapt(IRegion region, T regionTarget);

        protected abstract IRegion CreateRegion();
    }

    /// <summary>
    /// Shows the region's one active view as the content; the first view added is activated.
    /// </summary>
    public class ContentControlRegionAdapter : RegionAdapterBase<ContentControl>
    {
        public ContentControlRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory)
        {
        }

        protected override void Adapt(IRegion region, ContentControl regionTarget)
        {
            region.ActiveViews.CollectionChanged += (s, e) => regionTarget.Content = region.ActiveViews.FirstOrDefault();
            region.Views.CollectionChanged += (s, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add && !region.ActiveViews.Any())
                    region.Activate(e.NewItems[0]);
            };
        }

        protected override IRegion CreateRegion() => new SingleActiveRegion();
    }

    /// <summary>
    /// Lists the region's views; the selected item is the active view.
    /// </summary>
    public class SelectorRegionAdapter : RegionAdapterBase<Selector>
    {
        public SelectorRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory)
        {
        }

        protected override void Adapt(IRegion region, Selector regionTarget)
        {
            regionTarget.ItemsSource = region.Views;
            region.ActiveViews.CollectionChanged += (s, e) => regionTarget.SelectedItem = region.ActiveViews.FirstOrDefault();
            regionTarget.SelectionChanged += (s, e) =>
            {
                if (e.OriginalSource != regionTarget)
                    return;

                foreach (var view in e.RemovedItems.Cast<object>().Where(region.Views.Contains))
                    region.Deactivate(view);

                foreach (var view in e.AddedItems.Cast<object>().Where(region.Views.Contains))
                    region.Activate(view);
            };
        }

        protected override IRegion CreateRegion() => new SingleActiveRegion();
    }

    /// <summary>
    /// Lists all the region's views.
    /// </summary>
    public class ItemsControlRegionAdapter : RegionAdapterBase<ItemsControl>
    {
        public ItemsControlRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory)
        {
        }

        protected override void Adapt(IRegion region, ItemsControl regionTarget)
        {
            regionTarget.ItemsSource = region.Views;
        }

        protected override IRegion CreateRegion() => new Region();
    }

    /// <summary>
    /// Makes the region of an element named in XAML once a region manager is found above it:
    /// when the element is loaded, or when the regions are next updated.
    /// </summary>
    internal static class RegionCreation
    {
        private static readonly DependencyProperty RegionProperty =
            DependencyProperty.RegisterAttached("Region", typeof(IRegion), typeof(RegionCreation), new PropertyMetadata(null));

        public static void WatchLoaded(DependencyObject target)
        {
            if (target is FrameworkElement element)
            {
                RoutedEventHandler loaded = null;
                loaded = (s, e) =>
                {
                    if (TryCreateRegion(element))
                        element.Loaded -= loaded;
                };
                element.Loaded += loaded;
            }

            TryCreateRegion(target);
        }

        public static bool TryCreateRegion(DependencyObject target)
        {
            if (target.GetValue(RegionProperty) != null)
                return true;

            var regionManager = FindRegionManager(target);
            if (regionManager == null)
                return false;

            var adapter = ServiceLocator.Current.GetInstance<RegionAdapterMappings>().GetMapping(target.GetType());
            var region = adapter.Initialize(target, RegionManager.GetRegionName(target));
            target.SetValue(RegionProperty, region);

            // A view made anew (a transient view) brings its region again; the newer one replaces
            // the region of the view it follows.
            regionManager.Regions.Remove(region.Name);
            regionManager.Regions.Add(region);
            return true;
        }

        private static IRegionManager FindRegionManager(DependencyObject target)
        {
            for (var current = target; current != null;)
            {
                var regionManager = RegionManager.GetRegionManager(current);
                if (regionManager != null)
                    return regionManager;

                current = LogicalTreeHelper.GetParent(current)
                    ?? (current is Visual ? VisualTreeHelper.GetParent(current) : null);
            }

            return null;
        }
    }
}
