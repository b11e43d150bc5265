/*
 * Checks that the shared services module relays a region's navigation to the event aggregator as
 * NavigatingEvent and then NavigatedEvent, both carrying the target URI, and that the
 * navigation-aware service it registers is no longer navigating afterwards.
 */
using System;
using CommonServiceLocator;
using CyroRex.Portos.POS.Infrastructure.Events;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Services;
using CyroRex.Portos.POS.Modules.SharedServicesModule;
using Prism.Events;
using Prism.Regions;
using Unity;
using Unity.ServiceLocation;
using Xunit;

namespace POS.Tests.SharedServices
{
    public class SharedServicesModuleTests
    {
        [Fact]
        public void RegionNavigationIsRelayedToTheEventAggregator()
        {
            var container = new UnityContainer();
            var eventAggregator = new EventAggregator();
            var regionManager = new RegionManager();
            container.RegisterInstance<IEventAggregator>(eventAggregator);
            container.RegisterInstance<IRegionManager>(regionManager);
            // Initialize runs before IRegionNavigationAware is resolved, because the module
            // registers that service.
            container.Resolve<SharedServicesModule>().Initialize();
            var navigationAware = container.Resolve<IRegionNavigationAware>();

            // A region made after the module started is watched too.
            var region = new Region { Name = "MainRegion" };
            // RequestNavigate needs a navigation service whose Region points back at this region.
            region.NavigationService = new RegionAsyncNavigationService(new RegionAsyncNavigationContentLoader(new UnityServiceLocator(container)), new RegionNavigationJournal());
            region.NavigationService.Region = region;
            // The existing view, added under the name "HomeView", is the target that the relative
            // URI navigates to.
            region.Add(new object(), "HomeView");
            regionManager.Regions.Add(region);

            // Subscribed as the application controller does.
            string navigating = null, navigated = null;
            // The handlers are lambdas, so the strong reference (true) keeps them alive until the
            // events are published.
            eventAggregator.GetEvent<NavigatingEvent>().Subscribe(
                (EventContext<ApplicationEventContext<RegionNavigationEventArgs>> e) => navigating = e.Payload.Context.NavigationContext.Uri.OriginalString, true);
            eventAggregator.GetEvent<NavigatedEvent>().Subscribe(
                (EventContext<ApplicationEventContext<RegionNavigationEventArgs>> e) => navigated = e.Payload.Context.NavigationContext.Uri.OriginalString, true);

            region.RequestNavigate(new Uri("HomeView", UriKind.Relative), null, null);

            Assert.Equal("HomeView", navigating);
            Assert.Equal("HomeView", navigated);
            Assert.False(navigationAware.IsNavigating);
        }
    }
}
