using System;
using Prism.Events;
using Prism.Regions;

namespace CyroRex.Portos.POS.Infrastructure.Events
{
    public sealed class NavigatingEvent : PubSubEvent<ApplicationEventContext<RegionNavigationEventArgs>>
    {
    }

    public sealed class NavigatedEvent : PubSubEvent<ApplicationEventContext<RegionNavigationEventArgs>>
    {
    }

    public sealed class NavigationFailedEvent : PubSubEvent<ApplicationEventContext<RegionNavigationFailedEventArgs>>
    {
    }

    /// <summary>
    /// Asks whether a navigation may go on.
    /// </summary>
    public sealed class ConfirmNavigationEvent : PubSubEvent<ApplicationEventContext<ConfirmNavigationEventContext>>
    {
    }

    /// <summary>
    /// Tells that a view confirmed the navigation away from it.
    /// </summary>
    public sealed class NavigationConfirmedEvent : PubSubEvent<ApplicationEventContext<NavigationConfirmedEventContext>>
    {
    }

    /// <summary>
    /// Asks the subscribers, one after another until one handles it, to go back in a region.
    /// </summary>
    public sealed class GoBackNavigationRequestedEvent : PubSubEvent<GoBackNavigationRequestContext>
    {
    }

    public sealed class ConfirmNavigationEventContext
    {
        public ConfirmNavigationEventContext(object sender, NavigationContext navigationContext)
        {
            Sender = sender;
            NavigationContext = navigationContext ?? throw new ArgumentNullException(nameof(navigationContext));
        }

        public object Sender { get; }

        public NavigationContext NavigationContext { get; }
    }

    public sealed class NavigationConfirmedEventContext
    {
        public NavigationConfirmedEventContext(object sender, NavigationContext navigationContext)
        {
            Sender = sender;
            NavigationContext = navigationContext ?? throw new ArgumentNullException(nameof(navigationContext));
        }

        public object Sender { get; }

        public NavigationContext NavigationContext { get; }
    }

    public sealed class GoBackNavigationRequestContext
    {
        public GoBackNavigationRequestContext(string regionName = null)
        {
            RegionName = regionName;
        }

        /// <summary>
        /// Null or empty means the main region.
        /// </summary>
        public string RegionName { get; }
    }
}
