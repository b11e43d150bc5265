// Stand-in for Prism's RegionActiveAwareBehavior: tells the views of a region, and their view models, when they become active or inactive.
using System.Collections;
using System.Collections.Specialized;

namespace Prism.Regions.Behaviors
{
    public class RegionActiveAwareBehavior : RegionBehavior
    {
        protected override void OnAttach()
        {
            Region.ActiveViews.CollectionChanged += OnActiveViewsChanged;
        }

        private static void OnActiveViewsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SetIsActive(e.OldItems, false);
            SetIsActive(e.NewItems, true);
        }

        private static void SetIsActive(IList views, bool isActive)
        {
            if (views == null)
                return;

            foreach (var view in views)
            {
                foreach (var target in ViewTargets.Of(view))
                {
                    if (target is IActiveAware activeAware)
                        activeAware.IsActive = isActive;
                }
            }
        }
    }
}
