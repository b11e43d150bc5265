/*
 * Lists the closed tickets of the selected daily sales reports and users, newest closing first,
 * and opens a ticket's sale view on request. On navigation it first loads the filter data: the
 * daily sales reports for the device's default fiscal name and the active users. Only if that load
 * succeeds does it query tickets for the current selection, and the result is merged into a
 * backing collection that a sorted view exposes. The signed-in user sets DefaultFiscalName and
 * decides whether filtering is allowed. Command availability is re-evaluated whenever the user,
 * the fiscal name, the navigation service or the ticket-loading status changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyroRex.Math;
using CyroRex.Portos.POS.Common.Composition;
using CyroRex.Portos.POS.Common.Helpers;
using CyroRex.Portos.POS.Infrastructure;
using CyroRex.Portos.POS.Infrastructure.Controls.Filters;
using CyroRex.Portos.POS.Infrastructure.Events;
using CyroRex.Portos.POS.Infrastructure.Extensions;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Comparers;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Models;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Services;
using Prism.Commands;
using Prism.Regions;
using CyroRex.mPOS.Core;
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Models.Queries;
using CyroRex.mPOS.Core.Models.Security;
using CyroRex.Data;
using CyroRex.NData.Extensions;
using CyroRex.Threading.Tasks.Extensions;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels
{
    /// <summary>
    /// A single shared instance is exported, so its filter selection and ticket list carry over
    /// between navigations.
    /// </summary>
    [ExportViewModel(nameof(ClosedTicketsViewModel))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class ClosedTicketsViewModel : ViewModelBase, IAsyncNavigationAware
    {
        private bool isFilterVisible;
        private bool isFilterEnabled;
        /// <summary>
        /// Set after the first successful filter-data load, so the selection is reset only once.
        /// </summary>
        private bool isFilterInitialized;

        private string defaultFiscalName;
        private ITicketViewModel activeTicket;
        private IRegionNavigationService regionNavService;
        /// <summary>
        /// Backing list that SyncTickets reads and edits; the sorted Tickets view wraps it.
        /// </summary>
        private readonly AsyncObservableTicketViewModelCollection ticketsInternal;
        private readonly ITicketViewModelCache ticketViewModelCache;
        private readonly IAuthManager authManager;
        private readonly IUserManager userManager;
        private readonly ITicketManager ticketManager;
        private readonly IDailySalesReportManager dsrManager;

        public ClosedTicketsViewModel(IAuthManager authManager,
                                       IUserManager userManager,
                                       ITicketManager ticketManager,
                                       IDailySalesReportManager dsrManager,
                                       ITicketViewModelCache ticketViewModelCache)
        {
            this.authManager = authManager;
            this.userManager = userManager;
            this.ticketManager = ticketManager;
            this.dsrManager = dsrManager;
            this.ticketViewModelCache = ticketViewModelCache;

            var ticketsInternal = new AsyncObservableTicketViewModelCollection();
            var ticketsView = new TicketViewModelCollectionView(ticketsInternal);
            // Sorting by close date, newest first, is done by the view rather than the backing
            // collection.
            ticketsView.SetComparer(new DescendingTicketViewModelCloseDateComparer());
            this.ticketsInternal = ticketsInternal;
            this.Tickets = ticketsView;

            this.TicketDetailCommand = new DelegateCommand<TicketViewModel>(this.GoToTicketDetail, this.CanGoToTicketDetail);
            this.ToggleFilterCommand = new DelegateCommand(this.ToggleFilter);
            this.ClearFilterCommand = new DelegateCommand(this.OnClearFilter, this.CanClearFilter);
            this.ApplyFilterCommand = DelegateCommand.FromAsyncHandler(this.FilterTickets, this.CanFilterTickets);
            this.GoBackCommand = new DelegateCommand(this.GoBack, this.CanGoBack);

            this.LoadFilterDataTask = new NotificationTask();
            this.LoadTicketsTask = new NotificationTask();
            // Apply and Clear filter are disabled while tickets load, and this status event
            // re-evaluates them.
            this.LoadTicketsTask.StatusChanged += this.LoadTicketsTask_StatusChanged;

            this.DateRangeSelector = new DsrRangeSelectViewModel();
            this.UsersFilter = new FilterCategoryViewModel<UserProfile> { FilterCategoryName = "Pracovníci" };

            // Resets the selection before any data exists, then reads the current user once. Later
            // user changes arrive through AuthManager_UserChanged only while the view is shown.
            this.OnClearFilter();
            this.OnUserContextChanged(authManager.User);
        }

        public DelegateCommand<TicketViewModel> TicketDetailCommand { get; }

        public DelegateCommand ApplyFilterCommand { get; }
        public DelegateCommand ClearFilterCommand { get; }
        public DelegateCommand ToggleFilterCommand { get; }
        public DelegateCommand GoBackCommand { get; }

        public IDsrRangeSelectViewModel DateRangeSelector { get; }
        public IFilterCategoryViewModel<UserProfile> UsersFilter { get; }

        public ICollectionView Tickets { get; }

        public ITicketViewModel ActiveTicket
        {
            get => this.activeTicket;
            set => this.SetValue(ref this.activeTicket, value);
        }

        public bool IsFilterVisible
        {
            get => this.isFilterVisible;
            private set => this.SetValue(ref this.isFilterVisible, value);
        }

        public bool IsFilterEnabled
        {
            get => this.isFilterEnabled;
            private set => this.SetValue(ref this.isFilterEnabled, value);
        }

        public NotificationTask LoadTicketsTask { get; }
        public NotificationTask LoadFilterDataTask { get; }

        private IRegionNavigationJournal NavigationJournal => this.regionNavService?.Journal;
        private IRegionNavigationService NavigationService
        {
            get => this.regionNavService;
            set => this.SetValue(ref regionNavService, value);
        }

        private string DefaultFiscalName
        {
            get => this.defaultFiscalName;
            set => this.SetValue(ref defaultFiscalName, value);
        }

        /// <summary>
        /// Re-evaluates the commands whose CanExecute depends on the changed property: ticket
        /// detail on ActiveTicket, apply filter on DefaultFiscalName, and back on
        /// NavigationService.
        /// </summary>
        protected override void OnPropertyChanged(object sender, string propertyName)
        {
            base.OnPropertyChanged(sender, propertyName);
            switch (propertyName)
            {
                case nameof(this.ActiveTicket):
                    this.RaisePropertyChanged(nameof(this.OnPropertyChanged));
                    this.TicketDetailCommand.RaiseCanExecuteChanged();
                    break;
                case nameof(this.DefaultFiscalName):
                    this.ApplyFilterCommand.RaiseCanExecuteChanged();
                    break;
                case nameof(this.NavigationService):
                    this.GoBackCommand.RaiseCanExecuteChanged();
                    break;
            }
        }

        private void LoadTicketsTask_StatusChanged(object sender, TaskStatusChangedEventArgs e)
        {
            this.ApplyFilterCommand.RaiseCanExecuteChanged();
            this.ClearFilterCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Handling is marshalled to the UI thread because it sets bound properties and raises
        /// command events.
        /// </summary>
        private void AuthManager_UserChanged(Principal user)
        {
            DispatcherHelper.InvokeOnUI(() => this.OnUserContextChanged(user));
        }

        /// <summary>
        /// An authenticated user supplies the device's default fiscal name, and filtering is
        /// enabled only with the ApplyDsrFilter role. Signing out sets the name to null, which
        /// disables ApplyFilterCommand through OnPropertyChanged.
        /// </summary>
        private void OnUserContextChanged(Principal user)
        {
            this.ApplyFilterCommand.RaiseCanExecuteChanged();
            this.TicketDetailCommand.RaiseCanExecuteChanged();

            var userIdentity = user.Identity;
            if (userIdentity.IsAuthenticated)
            {
                var defaultFiscalName = userIdentity.GetDevice().Settings.DefaultFiscalName;
                this.DefaultFiscalName = defaultFiscalName;
                this.IsFilterEnabled = user.IsInRole(Roles.ApplyDsrFilter);
            }
            else
            {
                this.DefaultFiscalName = null;
                this.IsFilterEnabled = false;
            }
        }

        private void GoToTicketDetail(TicketViewModel ticket)
        {
            if (ticket != null)
            {
                this.NavigateToSale(ticket.Id);
            }
        }

        /// <summary>
        /// Requests SaleView with the ticket id passed as the ticketId parameter.
        /// </summary>
        private void NavigateToSale(string ticketId)
        {
            var parameters = new NavigationParameters
            {
                { "ticketId", ticketId },
            };

            this.NavigationService.RequestNavigate("SaleView", parameters);
        }

        /// <summary>
        /// Any authenticated user may open details; the ticket argument is not inspected.
        /// </summary>
        private bool CanGoToTicketDetail(TicketViewModel ticket)
        {
            return this.authManager.User.Identity.IsAuthenticated;
        }

        private Task FilterTickets()
        {
            return this.FilterTicketsAsync(CancellationToken.None);
        }

        /// <summary>
        /// The query runs on the thread pool and is assigned to LoadTicketsTask, which disables the
        /// filter commands until it ends. ConfigureAwait(true) resumes on the captured context
        /// before the ticket collection is changed.
        /// </summary>
        private async Task FilterTicketsAsync(CancellationToken cancellationToken)
        {
            // DATA SELECTION
            var selectedDsrs = this.DateRangeSelector.SelectedDailySalesReports;
            // The user names of the selected users go to the query; an empty selection gives an
            // empty array.
            var selectedUserNames = this.UsersFilter.SelectedItems
                                                    .Select(user => user.UserName)
                                                    .ToArray();

            // QUERY
            var ticketsTask = Task.Run(() => ticketManager.GetByDailySalesReportsAndUserNamesAsync(selectedDsrs, selectedUserNames, cancellationToken));
            this.LoadTicketsTask.Task = ticketsTask;
            var tickets = await ticketsTask.ConfigureAwait(true);

            // INVALIDATION
            this.RefreshTickets(tickets);
        }

        /// <summary>
        /// Filtering needs a signed-in user, a known fiscal name (null when signed out) and no
        /// ticket load in progress, which also keeps queries from overlapping.
        /// </summary>
        private bool CanFilterTickets()
        {
            return this.authManager.User.Identity.IsAuthenticated
                && this.DefaultFiscalName != null
                && this.LoadTicketsTask.IsNotRunning;
        }

        private void OnClearFilter()
        {
            this.DateRangeSelector.ResetSelection();
            this.UsersFilter.Reset();
        }

        private bool CanClearFilter()
        {
            return this.LoadTicketsTask.IsNotRunning;
        }

        private void ToggleFilter()
        {
            this.IsFilterVisible = !this.IsFilterVisible;
        }

        /// <summary>
        /// Clears the selection before leaving, so the next visit starts from the reset selection.
        /// </summary>
        private void GoBack()
        {
            this.OnClearFilter();
            this.NavigationJournal?.GoBack();
        }

        private bool CanGoBack()
        {
            return this.NavigationJournal?.CanGoBack ?? false;
        }

        private void RefreshTickets(IReadOnlyList<Ticket> tickets)
        {
            this.SyncTickets(tickets);
        }

        /// <summary>
        /// Merges by Id instead of replacing the list. Views whose id is missing from the result
        /// are removed, tickets without a view are added through the cache, and tickets already
        /// shown keep their existing view model untouched. Example: showing A, B, C with result B,
        /// C, D removes A and adds D. Each Any scan is linear, so the cost grows with shown times
        /// returned tickets.
        /// </summary>
        private void SyncTickets(IEnumerable<Ticket> tickets)
        {
            // Why we need this ToArray below?  
            // We are, then, in the method SyncTickets(IEnumerable<Ticket> tickets), and we have invoked the method ticketViewModels.Where(ticketViewModel => !tickets.Any(ticket => ticket.Id == ticketViewModel.Id)).
            // We are using in that method also tickets, the input argument of SyncTickets. 
            // We have, then, on this method, a lock that was provoked by the Where filter, anticipated in this explanation.
            // That's why we keep the separate list of under-the-hood-viewmodels; querying views means locking. 
            var ticketViewModels = this.ticketsInternal.ToArray();
            var syncedTicketViewModels = ticketViewModels.Join(tickets,
                                                               ticketViewModel => ticketViewModel.Id,
                                                               ticket => ticket.Id,
                                                               (ticketViewModel, ticket) => ticket);

            var noLongerMatchingViews = ticketViewModels.Where(ticketViewModel => tickets.Any(ticket => ticket.Id == ticketViewModel.Id) == false).ToArray();
            // Both lists are computed against the snapshot taken before any removal, so the
            // removals below do not change which tickets count as new.
            var newlyMatchingTickets = tickets.Where(ticket => ticketViewModels.Any(ticketViewModel => ticketViewModel.Id == ticket.Id) == false).ToArray();

            for (var i = 0; i < noLongerMatchingViews.Length; i++)
            {
                var noLongerMatchingView = noLongerMatchingViews[i];
                this.ticketsInternal.RemoveById(noLongerMatchingView.Id);
            }

            for (var i = 0; i < newlyMatchingTickets.Length; i++)
            {
                var newlyMatchingTicket = newlyMatchingTickets[i];
                // The view model for a new ticket comes from the cache by its id, with the ticket
                // supplied for creation.
                var cachedTicketViewModel = this.ticketViewModelCache.GetOrCreate(newlyMatchingTicket.Id, newlyMatchingTicket);
                this.ticketsInternal.Add(cachedTicketViewModel);
            }
        }

        /// <summary>
        /// Both loads run in parallel on the thread pool. WhenAll rethrows if either fails, which
        /// leaves the filters unchanged and, through OnSuccess in NavigateTo, skips the ticket
        /// query.
        /// </summary>
        private async Task EnsureFilterData(CancellationToken cancellationToken)
        {
            var dsrQuery = new DailySalesReportQuery();
            // Only reports with the device's default fiscal name are offered.
            dsrQuery.Filter.FiscalName.Equal(this.DefaultFiscalName);

            var dsrTask = Task.Run(() => dsrManager.GetAllAsync(dsrQuery, cancellationToken));
            var usersTask = Task.Run(() => userManager.GetAllActiveAsync(cancellationToken));

            await Task.WhenAll(dsrTask, usersTask).ConfigureAwait(true);

            // Results are read only after WhenAll has completed, so Result does not block here.
            this.DateRangeSelector.SetData(dsrTask.Result);
            this.UsersFilter.Items = usersTask.Result.ToList();

            if (!this.isFilterInitialized)
            {
                // Reset filters to context Principal.Identity settings
                this.OnClearFilter();
                this.isFilterInitialized = true;
            }
        }

        /// <summary>
        /// Every navigation request to this view reuses this instance.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext ctx) => true;

        /// <summary>
        /// Starts loading but calls continuationCallback right away, so navigation completes before
        /// any data arrives. Progress is exposed through LoadFilterDataTask and LoadTicketsTask,
        /// and with CancellationToken.None these loads cannot be cancelled.
        /// </summary>
        public void NavigateTo(NavigationContext navigationContext, Action continuationCallback)
        {
            this.NavigationService = navigationContext.NavigationService;
            // Removed again in NavigateFrom, so the shared instance reacts to user changes only
            // while it is shown.
            this.authManager.UserChanged += this.AuthManager_UserChanged;
            // The filter panel starts hidden on each visit.
            this.IsFilterVisible = false;

            // We favor here OnSuccess() over Then() because we really want to exectute FilterTicketsAsync only when EnsureFilterData() succeeds.
            CancellationToken cancellationToken = CancellationToken.None;
            var loadFilterDataTask = this.EnsureFilterData(cancellationToken);
            var loadTicketsTask = loadFilterDataTask.OnSuccess(async task =>
            {
                await this.FilterTicketsAsync(cancellationToken).ConfigureAwait(true);
            });

            this.LoadFilterDataTask.Task = loadFilterDataTask;
            // Apply and Clear filter stay disabled while this chain of filter data then tickets is
            // running.
            this.LoadTicketsTask.Task = loadTicketsTask;

            continuationCallback();
        }

        public void NavigateFrom(NavigationContext navigationContext, Action continuationCallback)
        {
            // Clearing the service disables GoBackCommand through OnPropertyChanged.
            this.NavigationService = null;
            this.authManager.UserChanged -= this.AuthManager_UserChanged;
            continuationCallback();
        }
    }
}
