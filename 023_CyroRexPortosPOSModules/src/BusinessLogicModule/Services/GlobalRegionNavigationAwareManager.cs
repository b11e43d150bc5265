/*
 * Funnels navigation and active-view changes from every Prism region of a region manager into one
 * object. Each region's navigation service events are republished both through the event
 * aggregator and through this class's own events. A single IsNavigating flag follows the latest
 * start, finish or failure in any region. The manager listens to the region collection so that
 * regions added later are hooked and removed ones are unhooked. Active-view handlers are lambdas
 * tied to their region, so they are kept in a per-region map and detached from there later.
 */
using CyroRex.Portos.POS.Infrastructure.Events;
using CyroRex.Portos.POS.Infrastructure.Services;
using Prism.Events;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    internal sealed class GlobalRegionNavigationAwareManager : IRegionNavigationAware
    {
        private readonly ISet<IRegion> registeredRegions;
        private readonly IEventAggregator eventAggregator;

        /// <summary>
        /// Key: Registered Region. Value: Notified collection changed event handler.
        /// Is used to track changed regions and remove events when necessary.
        /// </summary>
        private readonly RegionActiveViewsHandlerMap regionActiveViewsHandlerMap;

        public event EventHandler<RegionNavigationEventArgs> Navigating;
        public event EventHandler<RegionNavigationEventArgs> Navigated;
        public event EventHandler<RegionNavigationFailedEventArgs> NavigationFailed;

        public event EventHandler<ActiveViewsChangedEventArgs> ActiveViewsChanged;

        /// <summary>
        /// Set true by a Navigating event in any region and cleared by the next Navigated or
        /// NavigationFailed; one flag serves all regions, so if two regions navigate at once it
        /// goes false when the first one ends.
        /// </summary>
        public bool IsNavigating { get; private set; }

        /// <summary>
        /// Unity supplies both services; a null event aggregator throws ArgumentNullException.
        /// </summary>
        public GlobalRegionNavigationAwareManager(IEventAggregator eventAggregator, IRegionManager regionManager)
        {
            this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));

            registeredRegions = new HashSet<IRegion>();
            regionActiveViewsHandlerMap = new RegionActiveViewsHandlerMap();

            // Subscribing before walking the current regions means regions present now are
            // registered by RegisterRegions, and any added afterwards are registered by
            // Regions_CollectionChanged.
            regionManager.Regions.CollectionChanged += Regions_CollectionChanged;

            RegisterRegions(regionManager.Regions);
        }

        private void RegisterRegions(IEnumerable<IRegion> regions)
        {
            foreach (var region in regions)
            {
                RegisterRegion(region);
            }
        }

        private void RegisterRegion(IRegion region)
        {
            registeredRegions.Add(region);

            region.NavigationService.Navigating += NavigationService_Navigating;
            region.NavigationService.Navigated += NavigationService_Navigated;
            region.NavigationService.NavigationFailed += NavigationService_NavigationFailed;

            // The lambda closes over region so the forwarded ActiveViewsChangedEventArgs names the
            // region whose active views changed; a lambda can only be unsubscribed through the
            // same delegate reference, which is why it is stored in the map.
            NotifyCollectionChangedEventHandler eventHandler = (o, a) =>
            {
                var ea = new ActiveViewsChangedEventArgs(region, a.Action,
                       a.NewItems, a.OldItems);
                RaiseActiveViewsCollectionChanged(o, ea);
            };

            regionActiveViewsHandlerMap.Add(region, eventHandler);

            region.ActiveViews.CollectionChanged += eventHandler;
        }

        private void UnregisterRegion(IRegion region)
        {
            registeredRegions.Remove(region);

            region.NavigationService.Navigating -= NavigationService_Navigating;
            region.NavigationService.Navigated -= NavigationService_Navigated;
            region.NavigationService.NavigationFailed -= NavigationService_NavigationFailed;

            // Fetches the delegates stored by RegisterRegion so the very same instances can be
            // detached from ActiveViews.
            var handlers = regionActiveViewsHandlerMap.GetHandlersOrDefault(region);

            foreach (var handler in handlers)
            {
                regionActiveViewsHandlerMap.Remove(region, handler);
                region.ActiveViews.CollectionChanged -= handler;
            }
        }

        private void Regions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (IRegion region in e.NewItems)
                    {
                        RegisterRegion(region);
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    foreach (IRegion region in e.OldItems)
                    {
                        UnregisterRegion(region);
                    }
                    break;

                // Replace, Move and Reset actions are not handled and surface as a
                // NotImplementedException to whatever changed the region collection.
                default:
                    throw new NotImplementedException();
            }
        }

        private void NavigationService_Navigating(object sender, RegionNavigationEventArgs e)
        {
            // Event-aggregator subscribers are notified first, while IsNavigating still holds its
            // earlier value; this class's own Navigating subscribers run after the flag is set.
            eventAggregator.GetEvent<NavigatingEvent>().Publish(e);
            IsNavigating = true;
            RaiseNavigating(sender, e);
        }

        private void NavigationService_Navigated(object sender, RegionNavigationEventArgs e)
        {
            // Mirrors the Navigating path: publish, clear the flag, then raise the local event;
            // the failure handler below also clears the flag, so a failed navigation does not
            // leave it set.
            eventAggregator.GetEvent<NavigatedEvent>().Publish(e);
            IsNavigating = false;
            RaiseNavigated(sender, e);
        }

        private void NavigationService_NavigationFailed(object sender, RegionNavigationFailedEventArgs e)
        {
            eventAggregator.GetEvent<NavigationFailedEvent>().Publish(e);
            IsNavigating = false;
            RaiseNavigationFailed(sender, e);
        }

        /// <summary>
        /// The Raise helpers invoke only when there are subscribers and pass on the sender they
        /// received from the region.
        /// </summary>
        private void RaiseNavigating(object sender, RegionNavigationEventArgs e)
        {
            Navigating?.Invoke(sender, e);
        }

        private void RaiseNavigated(object sender, RegionNavigationEventArgs e)
        {
            Navigated?.Invoke(sender, e);
        }

        private void RaiseNavigationFailed(object sender, RegionNavigationFailedEventArgs e)
        {
            NavigationFailed?.Invoke(sender, e);
        }

        private void RaiseActiveViewsCollectionChanged(object sender, ActiveViewsChangedEventArgs e)
        {
            ActiveViewsChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Per-region store of active-view handlers; every public method locks on the dictionary.
        /// </summary>
        private sealed class RegionActiveViewsHandlerMap
        {
            private readonly IDictionary<IRegion, ICollection<NotifyCollectionChangedEventHandler>> map;

            public IRegion Region { get; private set; }
            public EventHandler<ActiveViewsChangedEventArgs> Handler { get; private set; }

            public RegionActiveViewsHandlerMap()
            {
                map = new Dictionary<IRegion, ICollection<NotifyCollectionChangedEventHandler>>();
            }

            /// <summary>
            /// Creates the region's collection on the first Add and appends on later calls, so a
            /// region registered twice holds two handlers.
            /// </summary>
            public void Add(IRegion region, NotifyCollectionChangedEventHandler handler)
            {
                lock (map)
                {
                    ICollection<NotifyCollectionChangedEventHandler> handlers = null;

                    if (map.ContainsKey(region))
                    {
                        handlers = map[region];
                    }
                    else
                    {
                        handlers = new Collection<NotifyCollectionChangedEventHandler>();
                        map.Add(region, handlers);
                    }

                    handlers.Add(handler);
                }
            }

            /// <summary>
            /// Removes the region's whole entry with all its handlers and returns false when the
            /// region has no entry.
            /// </summary>
            public bool Remove(IRegion region, NotifyCollectionChangedEventHandler handler)
            {
                lock (map)
                {
                    if (map.ContainsKey(region))
                    {
                        return map.Remove(region);
                    }

                    return false;
                }
            }

            /// <summary>
            /// Returns the stored collection itself, not a copy, or null when the region has no
            /// entry.
            /// </summary>
            public IEnumerable<NotifyCollectionChangedEventHandler> GetHandlersOrDefault(IRegion region)
            {
                lock (map)
                {
                    if (map.ContainsKey(region))
                    {
                        return map[region];
                    }
                }

                return null;
            }
        }
    }
}
