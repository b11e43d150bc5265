/*
 * Keeps a list of view models for tickets that are not closed, and keeps it current. Refresh loads
 * every open ticket from the ticket manager and reconciles the list by ticket Id. Between
 * refreshes, two subscriptions made in the constructor keep it up to date: resource notifications
 * add, update or remove tickets, and local ticket updates take the same update path. View models
 * come from the shared view-model cache. Each read or change of the underlying collection takes
 * ticketsInternalLock around a single base call, not around a whole operation.
 */
namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Tickets.Models
{
    using Microsoft.Extensions.Logging;
    using CyroRex.Collections.Extensions;
    using CyroRex.Portos.POS.Infrastructure.Events;
    using CyroRex.Portos.POS.Infrastructure.Services;
    using CyroRex.Portos.POS.Modules.PresentationLogicModule.Services;
    using CyroRex.mPOS.Core.Events;
    using CyroRex.mPOS.Core.Models;
    using CyroRex.mPOS.Core.Models.Queries;
    using CyroRex.Portos.POS.Modules.PresentationLogicModule.Models;
    using CyroRex.Threading.Tasks;
    using CyroRex.Threading.Tasks.Extensions;
    using Prism.Events;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;

    public class OpenedTicketsCollection : AsyncObservableTicketViewModelCollection
    {
        private readonly IEventAggregator eventAggregator;
        private readonly ITicketViewModelCache ticketViewModelCache;
        private readonly ITicketManager ticketManager;
        private readonly ILogger logger;
        /// <summary>
        /// Used both to load tickets and to judge them later. The constructor sets its filter to
        /// accept only tickets whose IsClosed is false.
        /// </summary>
        private readonly TicketQuery openedTicketsQuery;
        /// <summary>
        /// Guards the base collection. The helpers below take it for one base call each, so a
        /// multi-step operation such as SyncTickets is not atomic.
        /// </summary>
        private readonly object ticketsInternalLock = new object();

        public OpenedTicketsCollection(
                ILoggerFactory loggerFactory,
                IEventAggregator eventAggregator,
                ITicketViewModelCache ticketViewModelCache,
                ITicketManager ticketManager) : base()
        {
            if (loggerFactory is null)
            {
                throw new ArgumentNullException(nameof(loggerFactory));
            }

            this.logger = loggerFactory.CreateLogger<OpenedTicketsCollection>();
            this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            this.ticketViewModelCache = ticketViewModelCache ?? throw new ArgumentNullException(nameof(ticketViewModelCache));
            this.ticketManager = ticketManager ?? throw new ArgumentNullException(nameof(ticketManager));

            this.openedTicketsQuery = new TicketQuery();
            this.openedTicketsQuery.Filter.IsClosed.Value = false;

            // Both handlers run on the publishing thread. The final true makes the aggregator hold
            // a strong reference to the handlers, so the subscription does not lapse when other
            // references to this collection are dropped.
            this.eventAggregator.GetEvent<ResourceChangedNotificationEvent<Ticket>>().Subscribe(this.OnTicketResourceNotification, ThreadOption.PublisherThread, true);
            this.eventAggregator.GetEvent<TicketUpdatedEvent>().Subscribe(this.OnTicketUpdated, ThreadOption.PublisherThread, true);
        }

        #region Implementation Details

        public async Task Refresh(CancellationToken cancellationToken)
        {
            // ConfigureAwait(true) resumes on the caller's captured context, if there is one, so
            // SyncTickets runs there.
            var tickets = await this.ticketManager.GetAllAsync(this.openedTicketsQuery, cancellationToken).ConfigureAwait(true);

            this.SyncTickets(tickets);
        }

        /// <summary>
        /// Diffs by Id against a snapshot of the list. For example, with view models A, B, C and
        /// fetched tickets B, C, D: A is removed, D is added, and B and C are checked against the
        /// filter and removed if they fail.
        /// </summary>
        private void SyncTickets(IEnumerable<Ticket> tickets)
        {
            if (tickets is null)
            {
                throw new ArgumentNullException(nameof(tickets));
            }

            ITicketViewModel[] ticketViewModels;

            // Snapshot taken under the lock so the diff below works on a stable copy. Changes made
            // by other threads after this point are not seen by this pass.
            lock (this.ticketsInternalLock)
            {
                ticketViewModels = this.ToArray();
            }

            // This is a lazy join that only runs in the final loop. It reads the snapshot array,
            // so the removals and additions made before that loop do not change which tickets it
            // yields.
            var intersectedTickets = ticketViewModels
                    .Join(tickets, ticketViewModel => ticketViewModel.Id, ticket => ticket.Id, (ticketViewModel, ticket) => ticket);

            var ticketViewModelsToRemove = ticketViewModels
                    .Where(ticketViewModel => tickets.Any(ticket => ticket.Id == ticketViewModel.Id) is false).ToArray();

            // The tickets sequence is enumerated several times here and in the join, so a lazy
            // source is re-run each time.
            var ticketsToAdd = tickets.Where(ticket => ticketViewModels.Any(ticketViewModel => ticketViewModel.Id == ticket.Id) is false).ToArray();

            foreach (var ticketViewModel in ticketViewModelsToRemove)
            {
                this.RemoveTicket(ticketViewModel.Id);
            }

            this.AddRange(ticketsToAdd);

            var filter = this.openedTicketsQuery.Filter;
            // Tickets that already had a view model are not replaced. They are only checked
            // against the open-ticket filter, and dropped if they fail it.
            foreach (var ticket in intersectedTickets)
            {
                var shouldRemove = filter.Filter(ticket) is false;

                if (shouldRemove)
                {
                    this.RemoveTicket(ticket.Id);
                }
            }
        }

        private ITicketViewModel GetTicket(string ticketId)
        {
            lock (this.ticketsInternalLock)
            {
                return this.GetById(ticketId);
            }
        }

        public void AddRange(IEnumerable<Ticket> tickets)
        {
            lock (this.ticketsInternalLock)
            {
                // View models for new entries are built through the cache's Create method.
                this.AddRangeById(tickets, this.ticketViewModelCache.Create);
            }
        }

        public ITicketViewModel GetOrAddTicket(Ticket ticket)
        {
            lock (this.ticketsInternalLock)
            {
                return this.GetOrAddById(ticket, this.ticketViewModelCache.Create);
            }
        }

        private bool AddTicket(ITicketViewModel ticket)
        {
            lock (this.ticketsInternalLock)
            {
                return this.AddById(ticket);
            }
        }

        private bool RemoveTicket(ITicketViewModel ticket)
        {
            lock (this.ticketsInternalLock)
            {
                return base.Remove(ticket);
            }
        }

        private bool RemoveTicket(string ticketId)
        {
            lock (this.ticketsInternalLock)
            {
                return this.RemoveById(ticketId);
            }
        }

        private bool ContainsTicket(string ticketId)
        {
            lock (this.ticketsInternalLock)
            {
                return this.HasItemWithId(ticketId);
            }
        }

        /// <summary>
        /// Loads one ticket and turns a closed one into null, so callers that use it as a loader
        /// see closed tickets as null entries.
        /// </summary>
        private async Task<Ticket> GetOpenedTicketOrDefault(string ticketId, CancellationToken cancellationToken)
        {
            var ticket = await this.ticketManager.GetAsync(ticketId, cancellationToken).ConfigureAwait(true);
            return ticket.IsClosed ? null : ticket;
        }

        private void OnTicketResourceNotification(ResourceChangedNotification<Ticket> notification)
        {
            this.logger.LogInformation(
                "Notification received from user ({UserName}@{DeviceName}) for tickets collection. Count = {Count}, action = {ResourceAction}. Resources: {resourceInfos} ",
                notification.User.UserName,
                notification.User.DeviceName,
                notification.ResourceInfo.Count,
                notification.ResourceAction,
                string.Join(";", notification.ResourceInfo.Select(i => $"{i.Name}-{i.Id}-v{i.Version}")));

            // Fetches started below are cancelled by this source after 3000 ms.
            var cancellationTokenSource = new CancellationTokenSource(3000);
            // Captured on the publisher's thread. A data store publishes its own saves from a
            // pool thread, which has no synchronization context; the results then apply there.
            var taskScheduler = SynchronizationContext.Current is null ? TaskScheduler.Default : TaskScheduler.FromCurrentSynchronizationContext();
            // Deferred selection, only enumerated by the Deleted branch.
            var notificationIds = notification.ResourceInfo.Select(i => i.Id);
            var cancellationToken = cancellationTokenSource.Token;

            switch (notification.ResourceAction)
            {
                case ResourceChangeAction.Created:
                    // The fetch runs on the thread pool, with GetOpenedTicketOrDefault supplied as
                    // the loader. The result is handed to OnTicketsCreated on the scheduler
                    // captured above.
                    Task.Run(() => notification.GetResourcesAsync(this.GetOpenedTicketOrDefault, cancellationToken)).OnSuccess(tickets =>
                    {
                        this.OnTicketsCreated(tickets);
                    }, taskScheduler);

                    break;

                case ResourceChangeAction.Updated:
                    // Same fetch as for creation, but the result goes through the update path,
                    // which only touches tickets already listed.
                    Task.Run(() => notification.GetResourcesAsync(this.GetOpenedTicketOrDefault, cancellationToken)).OnSuccess(tickets =>
                    {
                        this.OnTicketsUpdated(tickets);
                    }, taskScheduler);

                    break;

                case ResourceChangeAction.Deleted:
                    // Deletions need no fetch. Each id is removed at once on the publisher thread.
                    notificationIds.ForEach(id =>
                    {
                        this.RemoveTicket(id);
                    });

                    break;

                // Any other action leaves the list untouched.
                default:
                    break;
            }
        }

        private void OnTicketUpdated(TicketUpdatedEventArgs e)
        {
            // Wraps the single local update in a one-item list so it shares the bulk update path.
            this.OnTicketsUpdated(new List<Ticket>(1) { e.Value });
        }

        /// <summary>
        /// Removes listed tickets that now fail the open-ticket filter. It then raises a Replace
        /// event for the remaining tickets that are still listed. For example, with B listed and
        /// updates for B (still open) and E (not listed), only B's view model is reported.
        /// </summary>
        private void OnTicketsUpdated(IReadOnlyList<Ticket> tickets)
        {
            if (tickets is null)
            {
                throw new ArgumentNullException(nameof(tickets));
            }

            var filter = this.openedTicketsQuery.Filter;
            // Null entries are skipped here and again below, so a ticket that arrives as null is
            // neither removed nor reported.
            var ticketsIdsToExclude = tickets.Where(i => i != default(Ticket) && filter.Filter(i) is false)
                    .Select(i => i.Id)
                    .ToArray();

            ticketsIdsToExclude.ForEach(id =>
            {
                this.RemoveTicket(id);
            });

            // Only tickets already in the list are reported as replaced, each handed to its view
            // model. Updates for unknown tickets do not add them.
            var ticketsToUpdate = tickets
                    .Where(m => m != default(Ticket) && !ticketsIdsToExclude.Contains(m.Id) && this.ContainsTicket(m.Id))
                    .Select(m => this.ticketViewModelCache.GetOrCreate(m.Id, m))
                    .ToArray();

            if (ticketsToUpdate.Length > 0)
            {
                // The Replace carries the updated view models as new items and an empty old-items
                // list. Listeners re-read those entries, while the list contents stay the same.
                var newArgs = new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Replace, ticketsToUpdate, new List<TicketViewModel>());
                base.RaiseCollectionChangedMultiItem(newArgs);
            }
        }

        private void OnTicketsCreated(IReadOnlyList<Ticket> tickets)
        {
            if (tickets is null)
            {
                throw new ArgumentNullException(nameof(tickets));
            }

            // Entries are passed on without any null check, including nulls produced by
            // GetOpenedTicketOrDefault.
            foreach (var ticket in tickets)
            {
                this.OnTicketCreated(ticket);
            }
        }

        private void OnTicketCreated(Ticket ticket)
        {
            this.GetOrAddTicket(ticket);
        }

        #endregion Implementation Details
    }
}
