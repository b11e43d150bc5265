/*
 * Drives screen flow in "MainRegion" in response to application events. The constructor subscribes
 * to a set of Prism events and to the auth manager's user changes, which send the user to the
 * login view or to TicketsView. The navigation handlers read the region's navigation journal to
 * decide where to go next: returning after a ticket is closed, going back from a sale, or logging
 * out after a sale when the device setting asks for it. Where they need history lookups, they cast
 * the journal to RegionNavigationJournalEx. Subscription tokens are kept in one list so
 * OnApplicationClosing can dispose them together and detach the user-changed handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Prism.Events;
using Prism.Regions;
using CyroRex.mPOS.Core.Models;
using CyroRex.Common.Extensions;
using CyroRex.Portos.POS.Infrastructure.Controllers;
using CyroRex.Portos.POS.Infrastructure.Events;
using CyroRex.Portos.POS.Infrastructure.Extensions;
using CyroRex.Portos.POS.Infrastructure.Models;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Common;
using CyroRex.Portos.POS.Common.Helpers;
using CyroRex.Portos.POS.Common.Interactions;
using CyroRex.Portos.POS.Resources.Messages;
using CyroRex.Portos.POS.Common.Extensions;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Controllers
{
    internal class ApplicationController : IApplicationController
    {
        /// <summary>
        /// View used at start-up, after sign-out and after the logout that follows a sale.
        /// </summary>
        private const string InitViewName = "LoginView";
        private readonly IRegionManager regionManager;
        private readonly IEventAggregator eventAggregator;
        private readonly IAuthManager authManager;
        private readonly IInteractionService interactionService;
        /// <summary>
        /// Holds every subscription token created in the constructor so they can be disposed
        /// together in OnApplicationClosing.
        /// </summary>
        private readonly IList<IDisposable> disposables;

        public ApplicationController(
            IRegionManager regionManager,
            IEventAggregator eventAggregator,
            IAuthManager authManager,
            IInteractionService interactionService)
        {
            this.regionManager = regionManager;
            this.eventAggregator = eventAggregator;
            this.authManager = authManager;
            this.interactionService = interactionService;
            disposables = new List<IDisposable>();

            // This subscription runs on the UI thread and passes false for keeping the subscriber
            // reference alive, while the subscriptions below pass true.
            var pubSubEvent = eventAggregator.GetEvent<ModulesInitializedEvent>().Subscribe(OnModulesInitialized, ThreadOption.UIThread, false);
            disposables.Add(pubSubEvent);

            pubSubEvent = eventAggregator.GetEvent<UnauthorizedEvent>().Subscribe(OnUnauthorized, true);
            disposables.Add(pubSubEvent);

            pubSubEvent = eventAggregator.GetEvent<NavigatingEvent>().Subscribe(OnNavigating, true);
            disposables.Add(pubSubEvent);

            pubSubEvent = eventAggregator.GetEvent<NavigatedEvent>().Subscribe(OnNavigated, true);
            disposables.Add(pubSubEvent);

            pubSubEvent = eventAggregator.GetEvent<ConfirmNavigationEvent>().Subscribe(ConfirmNavigationEvent, true);
            disposables.Add(pubSubEvent);

            pubSubEvent = eventAggregator.GetEvent<NavigationConfirmedEvent>().Subscribe(NavigationConfirmed, true);
            disposables.Add(pubSubEvent);

            pubSubEvent = eventAggregator.GetEvent<GoBackNavigationRequestedEvent>().Subscribe(OnGoBackNavigationRequested, true);
            disposables.Add(pubSubEvent);

            pubSubEvent = eventAggregator.GetEvent<NavigationFailedEvent>().Subscribe(OnNavigationFailed, true);
            disposables.Add(pubSubEvent);

            // Ticket closure is delivered on the UI thread because the handler may request
            // navigation.
            pubSubEvent = eventAggregator.GetEvent<TicketClosedEvent>().Subscribe(OnTicketClosed, ThreadOption.UIThread, true);
            disposables.Add(pubSubEvent);

            // This handler is not in the disposables list; it is detached separately in
            // OnApplicationClosing.
            authManager.UserChanged += AuthManager_UserChanged;
        }

        /// <summary>
        /// Null when the user is not authenticated; OnNavigated then does nothing.
        /// </summary>
        private UserProfileContextCashRegisterDevice Device => authManager.User.Identity.IsAuthenticated ? authManager.User.Identity.GetDevice() : null;

        /// <summary>
        /// Only a back request from SaleView is taken over: it jumps to the first history entry of
        /// TicketsView or ClosedTicketsView and marks the event handled. From any other view, or
        /// when the journal call returns false, the event is passed on to the next delegate.
        /// </summary>
        private void OnGoBackNavigationRequested(EventContext<GoBackNavigationRequestContext> @event)
        {
            string regionName = @event.Payload.RegionName;

            // A missing region name defaults to the main region.
            if (regionName.IsNullOrEmpty())
            {
                regionName = "MainRegion";
            }

            // The cast requires this region's journal to be RegionNavigationJournalEx; any other
            // journal type throws InvalidCastException.
            var journal = (RegionNavigationJournalEx)regionManager.Regions[regionName].NavigationService.Journal;
            var currentEntry = journal.CurrentEntry;

            string currentViewName = journal.CurrentEntry.Uri.OriginalString;

            bool handled = false;

            if (currentViewName == "SaleView")
            {
                handled = journal.GoBackToFirstHistoricalRecordOf("TicketsView", "ClosedTicketsView");
            }

            @event.SetHandleStatus(handled ? EventHandleStatus.Handled : EventHandleStatus.PassedOnToNextDelegate);
        }

        /// <summary>
        /// Reacts only when the main region is showing CloseTicketView for this same ticket. It
        /// then sends the user to the view stored in that entry's navigateTo parameter.
        /// </summary>
        private void OnTicketClosed(Ticket ticket)
        {
            string ticketId = ticket.Id;
            var regionNavigationService = regionManager.Regions["MainRegion"].NavigationService;
            var currentEntry = regionNavigationService.Journal.CurrentEntry;
            var currentViewParameters = currentEntry.Parameters;

            if (currentEntry.Uri.OriginalString != "CloseTicketView")
            {
                // ak nie sme na CloseTicketView, tak nemusime nic riesit :)
                return;
            }

            string ticketIdFromPrevView = currentViewParameters.GetAsOrDefault<string>("ticketId");

            // A different or missing ticketId means the close screen belongs to another ticket, so
            // nothing happens.
            if (ticketId != ticketIdFromPrevView)
            {
                return;
            }

            // najdeme data odkial sme prisli pred uctovanim, aby sme sa tam vratili

            string viewName = currentEntry.Parameters.GetAsOrDefault<string>("navigateTo");
            // GetAsOrDefault gives false when the parameter is absent.
            bool automaticSaleMode = currentEntry.Parameters.GetAsOrDefault<bool>("automaticSaleMode");

            var navigationParameters = new NavigationParameters();

            // With no navigateTo target it falls back to TicketsView and forwards
            // automaticSaleMode; an explicit target is requested with no parameters.
            if (viewName.IsNullOrEmpty())
            {
                viewName = "TicketsView";
                navigationParameters.Add("automaticSaleMode", automaticSaleMode);
            }

            regionNavigationService.RequestNavigate(viewName, navigationParameters);
        }

        private void ConfirmNavigationEvent(EventContext<ApplicationEventContext<ConfirmNavigationEventContext>> @event)
        {
            var confirmationContext = @event.Payload.Context;

            var journal = confirmationContext.NavigationContext.NavigationService.Journal;
            var navigationParameters = confirmationContext.NavigationContext.Parameters;
            var navigationUri = confirmationContext.NavigationContext.Uri;

            bool newViewIsSaleView = journal.CurrentEntry.Uri.OriginalString == "SaleView";
        }

        private void NavigationConfirmed(EventContext<ApplicationEventContext<NavigationConfirmedEventContext>> @event)
        {
            var navigationConfirmedContext = @event.Payload.Context;

            var journal = navigationConfirmedContext.NavigationContext.NavigationService.Journal;
            var navigationParameters = navigationConfirmedContext.NavigationContext.Parameters;
            var navigationUri = navigationConfirmedContext.NavigationContext.Uri;

            bool newViewIsSaleView = journal.CurrentEntry.Uri.OriginalString == "SaleView";
        }

        private void OnNavigating(EventContext<ApplicationEventContext<Prism.Regions.RegionNavigationEventArgs>> @event)
        {
            Prism.Regions.RegionNavigationEventArgs navigationEventArgs = @event.Payload.Context;

            var journal = navigationEventArgs.NavigationContext.NavigationService.Journal;
            var navigationParameters = navigationEventArgs.NavigationContext.Parameters;
            var navigationUri = navigationEventArgs.NavigationContext.Uri;
            
            var currentEntry = journal.CurrentEntry;

            // The journal has no current entry yet, so there is no view to compare against.
            if (currentEntry == null)
            {
                return;
            }

            bool currentViewIsSaleView = currentEntry.Uri.OriginalString == "SaleView";
        }

        /// <summary>
        /// Handles logout after a sale. It needs a current entry, a previous entry and an
        /// authenticated device, and stops if any is missing. It acts only when the device setting
        /// LogoutAfterSaleExit is on and the region has just arrived at TicketsView.
        /// </summary>
        private void OnNavigated(EventContext<ApplicationEventContext<Prism.Regions.RegionNavigationEventArgs>> @event)
        {
            var regionNavigationService = @event.Payload.Context.NavigationContext.NavigationService;
            var journal = (RegionNavigationJournalEx)regionNavigationService.Journal;
            var device = Device;

            var currentEntry = journal.CurrentEntry;
            var previousEntry = journal.PreviousEntry;

            if (currentEntry is null || previousEntry is null || device is null)
            {
                return;
            }

            string currentViewName = currentEntry.Uri.OriginalString;
            string previousViewName = previousEntry.Uri.OriginalString;

            if (device.Settings.LogoutAfterSaleExit && currentViewName == "TicketsView")
            {
                // Prefix match, so any view name beginning with SaleView counts, whether it is the
                // previous entry or the next entry (the view left when arriving by going back).
                bool isPreviousViewSaleViewOrAnyResult = previousEntry.Uri.OriginalString.StartsWith("SaleView", StringComparison.Ordinal) || journal.NextEntry?.Uri.OriginalString.StartsWith("SaleView", StringComparison.Ordinal) == true;
                // Arriving from CloseTicketView also counts, but only when TicketsView was not
                // opened in automatic sale mode. For example, automaticSaleMode true coming from
                // CloseTicketView does not log out.
                bool isPreviousViewCashSaleView = !currentEntry.Parameters.GetAsOrDefault<bool>("automaticSaleMode") && previousViewName == "CloseTicketView";

                if (isPreviousViewSaleViewOrAnyResult || isPreviousViewCashSaleView)
                {
                    // Navigates through the same region's service that raised the event.
                    regionNavigationService.RequestNavigate(InitViewName);
                }
            }
        }

        /// <summary>
        /// Shows an error notification carrying the exception message; a failure with no Error
        /// object is ignored.
        /// </summary>
        private void OnNavigationFailed(EventContext<ApplicationEventContext<RegionNavigationFailedEventArgs>> @event)
        {
            var navigationContext = @event.Payload.Context;

            if (navigationContext.Error is null)
            {
                return;
            }

            var message = navigationContext.Error.Message;
            var notificationContext = NotificationContext.CreateError(GeneralMessages.NavigationFailed, message);
            // Not awaited: the notification is started and the handler returns at once.
            interactionService.NotificationAsync(notificationContext);
        }

        private void OnUnauthorized(EventContext @event)
        {
        }

        private void OnApplicationClosing(ApplicationClosingEvent @event)
        {
            authManager.UserChanged -= AuthManager_UserChanged;
            disposables.DisposeAll();
        }

        /// <summary>
        /// Start-up entry point: once the modules are initialized, the main region shows the login
        /// view.
        /// </summary>
        private void OnModulesInitialized()
        {
            regionManager.RequestNavigate("MainRegion", InitViewName);
        }

        /// <summary>
        /// Publishes PrincipalChangedEvent before requesting navigation, and marshals the
        /// navigation onto the UI thread. Authenticated users go to TicketsView; anyone else goes
        /// to the login view.
        /// </summary>
        private void AuthManager_UserChanged(Principal user)
        {
            string destinationViewName = user.Identity.IsAuthenticated ? "TicketsView" : InitViewName;

            eventAggregator.GetEvent<PrincipalChangedEvent>().Publish(user);

            DispatcherHelper.InvokeOnUI(() =>
            {
                NavigateTo(destinationViewName);
            });
        }

        private void NavigateTo(string viewName)
        {
            regionManager.RequestNavigate("MainRegion", viewName);
        }

        /// <summary>
        /// Shows a WebException as an error notification and returns true to mark it handled; any
        /// other exception returns false.
        /// </summary>
        private bool ApiService_Error(object sender, System.IO.ErrorEventArgs args)
        {
            var exception = args.GetException();

            if (exception is WebException webException)
            {
                var notificationContext = NotificationContext.CreateError(GeneralMessages.AnErrorHasOccured, exception.Message);
                interactionService.NotificationAsync(notificationContext);
                return true;
            }

            return false;
        }
    }
}
