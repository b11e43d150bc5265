// Stand-in for Prism's regions: a named place that holds views, some of them active, and navigates between them.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using CommonServiceLocator;

namespace Prism.Regions
{
    public interface IViewsCollection : IEnumerable<object>, INotifyCollectionChanged
    {
        bool Contains(object value);
    }

    public interface IRegion : INavigateAsync
    {
        string Name { get; set; }

        IViewsCollection Views { get; }

        IViewsCollection ActiveViews { get; }

        IRegionBehaviorCollection Behaviors { get; }

        IRegionNavigationService NavigationService { get; set; }

        IRegionManager Add(object view);

        IRegionManager Add(object view, string viewName);

        void Remove(object view);

        void Activate(object view);

        void Deactivate(object view);

        object GetView(string viewName);
    }

    public class ViewsCollection : ObservableCollection<object>, IViewsCollection
    {
    }

    /// <summary>
    /// A region in which any number of views are active at once.
    /// </summary>
    public class Region : IRegion
    {
        private readonly ViewsCollection views = new ViewsCollection();
        private readonly ViewsCollection activeViews = new ViewsCollection();
        private readonly Dictionary<object, string> viewNames = new Dictionary<object, string>();
        private IRegionNavigationService navigationService;

        public string Name { get; set; }

        public IViewsCollection Views => views;

        public IViewsCollection ActiveViews => activeViews;

        public IRegionBehaviorCollection Behaviors { get; }

        public IRegionManager RegionManager { get; set; }

        public Region()
        {
            Behaviors = new RegionBehaviorCollection(this);
        }

        /// <summary>
        /// Made on first use from the service locator, so every region gets its own service and
        /// journal.
        /// </summary>
        public IRegionNavigationService NavigationService
        {
            get
            {
                if (navigationService == null)
                {
                    navigationService = ServiceLocator.Current.GetInstance<IRegionNavigationService>();
                    navigationService.Region = this;
                }

                return navigationService;
            }
            set => navigationService = value;
        }

        public IRegionManager Add(object view) => Add(view, null);

        public virtual IRegionManager Add(object view, string viewName)
        {
            if (view == null)
                throw new ArgumentNullException(nameof(view));

            if (views.Contains(view))
                throw new InvalidOperationException("The view is already in the region.");

            if (viewName != null)
            {
                if (GetView(viewName) != null)
                    throw new InvalidOperationException($"A view named '{viewName}' is already in region '{Name}'.");

                viewNames[view] = viewName;
            }

            // Prism's Region also sets the RegionManager attached property of a view that is a
            // DependencyObject as it adds the view; this stub leaves that property untouched.
            views.Add(view);
            return RegionManager;
        }

        public virtual void Remove(object view)
        {
            if (!views.Contains(view))
                throw new ArgumentException("The view is not in the region.", nameof(view));

            Deactivate(view);
            viewNames.Remove(view);
            views.Remove(view);
        }

        public virtual void Activate(object view)
        {
            if (!views.Contains(view))
                throw new ArgumentException("The view is not in the region.", nameof(view));

            if (!activeViews.Contains(view))
                activeViews.Add(view);
        }

        public virtual void Deactivate(object view)
        {
            // A view that is not in the region is ignored here, while Prism's Deactivate throws an
            // ArgumentException for it, as Activate does.
            activeViews.Remove(view);
        }

        public object GetView(string viewName)
        {
            // A null name gives null in this stub; Prism's GetView throws an ArgumentException for
            // a null or empty name.
            return viewNames.FirstOrDefault(pair => pair.Value == viewName).Key;
        }

        internal string GetViewName(object view)
        {
            return viewNames.TryGetValue(view, out var name) ? name : null;
        }

        public void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback, NavigationParameters navigationParameters)
        {
            NavigationService.RequestNavigate(target, navigationCallback, navigationParameters);
        }
    }

    /// <summary>
    /// A region with at most one active view: activating a view deactivates the one before it.
    /// </summary>
    public class SingleActiveRegion : Region
    {
        public override void Activate(object view)
        {
            var current = ActiveViews.FirstOrDefault();
            if (current != null && current != view)
                Deactivate(current);

            base.Activate(view);
        }
    }
}
