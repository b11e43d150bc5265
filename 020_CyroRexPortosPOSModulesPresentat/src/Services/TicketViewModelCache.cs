/*
 * Keeps one ticket view model per ticket id in a named cache whose entries are stored with an
 * infinite policy. Create sends a ticket that has an id to GetOrCreate, which either reuses the
 * cached view model and points it at the given ticket or builds and caches a new one. A ticket
 * without an id gets an uncached view model that is watched until its Id is set, and it is then
 * cached under that id.
 */
using CyroRex.Common.Extensions;
using CyroRex.Data.Caching;
using CyroRex.Data.Caching.Extensions;
using CyroRex.Data.Caching.Factories;
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Factories;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels;
using System;
using System.ComponentModel;
using System.Runtime.Caching;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Services
{
    internal sealed class TicketViewModelCache : ITicketViewModelCache
    {
        private readonly CacheService<ITicketViewModel> cache;
        private readonly ICacheItemPolicyFactory cacheItemPolicyFactory;
        private readonly ITicketViewModelFactory ticketViewModelFactory;
        /// <summary>
        /// Serializes GetOrCreate only; Get and the Id-change handler do not take this lock.
        /// </summary>
        private readonly object locker = new object();

        public TicketViewModelCache(ITicketViewModelFactory factory)
        {
            cache = new CacheService<ITicketViewModel>("TicketViewModel");
            cacheItemPolicyFactory = DefaultCacheItemPolicyFactory.Instance;
            ticketViewModelFactory = factory;
        }

        private ICacheItemPolicyFactory CacheItemPolicyFactory => cacheItemPolicyFactory;
        /// <summary>
        /// Builds a fresh infinite policy on every read, so each cache entry gets its own policy.
        /// </summary>
        private CacheItemPolicy Policy => CacheItemPolicyFactory.CreateInfinitePolicy();

        public ITicketViewModel Get(string ticketId) => cache.Get(ticketId);

        public ITicketViewModel Create(Ticket ticket)
        {
            if (ticket == null)
            {
                throw new ArgumentNullException(nameof(ticket));
            }

            if (string.IsNullOrEmpty(ticket.Id))
            {
                // Not cached yet because there is no key; the handler below adds it once the view
                // model reports an Id.
                var ticketViewModel = ticketViewModelFactory.Create(ticket);
                ticketViewModel.PropertyChanged += TicketViewModel_PropertyChanged;
                return ticketViewModel;
            }

            var vm = GetOrCreate(ticket.Id, ticket);
            return vm;

        }

        private void TicketViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ITicketViewModel.Id))
            {
                var ticketViewModel = (ITicketViewModel)sender;
                var ticketId = ticketViewModel.Id;
                // An Id changed to null or empty keeps the subscription, so a later non-empty Id
                // still gets cached.
                if (ticketId.IsNotNullNorEmpty())
                {
                    Set(ticketId, ticketViewModel);
                    // Unsubscribing after the first cached Id means later Id changes do not re-key
                    // the entry.
                    ticketViewModel.PropertyChanged -= TicketViewModel_PropertyChanged;
                }
            }
        }

        public ITicketViewModel GetOrCreate(string ticketId, Ticket ticket)
        {
            lock (locker)
            {
                var ticketViewModel = Get(ticketId);
                if (ticketViewModel != null)
                {
                    var underlyingModel = ticketViewModel.GetUnderlyingModel();
                    // When the cached view model wraps a model that is not == the given ticket, it
                    // is switched to the given ticket rather than replaced.
                    if (!(ticket == underlyingModel || ticket == underlyingModel))
                    {
                        ticketViewModel.SetUnderlyingModel(ticket);
                    }
                }
                else
                {
                    ticketViewModel = ticketViewModelFactory.Create(ticket);
                    Set(ticketId, ticketViewModel);
                }

                return ticketViewModel;
            }
        }

        private void Set(string key, ITicketViewModel ticketViewModel)
        {
            var policy = Policy;
            cache.Set(key, ticketViewModel, policy);
        }
    }
}
