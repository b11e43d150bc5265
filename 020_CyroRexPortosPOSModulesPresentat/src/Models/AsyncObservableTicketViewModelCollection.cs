/*
 * Holds ticket view models in an observable collection and keeps at most one per ticket id on the
 * add paths here. Each lookup and add runs under one private lock, and the add methods look up by
 * Id before adding. The lock statement is reentrant on the same thread, so methods can call
 * GetById and AddById from inside their own locked sections without deadlocking.
 */
using CyroRex.Collections.Extensions;
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Infrastructure.Collections;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Models
{
    public class AsyncObservableTicketViewModelCollection : AsyncObservableCollectionEx<ITicketViewModel>
    {
        /// <summary>
        /// Guards only the members of this class; code that reads or changes the base collection
        /// directly does not take it.
        /// </summary>
        private readonly object locker = new object();

        public AsyncObservableTicketViewModelCollection()
            : base()
        { }

        /// <summary>
        /// Reads Count without taking the lock.
        /// </summary>
        public bool IsEmpty => Count == 0;

        public ITicketViewModel GetById(string id)
        {
            lock (locker)
            {
                // Returns the first match or null; a null id matches an item whose Id is null.
                var result = this.FirstOrDefault(t => t.Id == id);
                return result;
            }
        }

        public void AddRangeById(IEnumerable<Ticket> tickets, Func<Ticket, ITicketViewModel> factory)
        {
            if (tickets == null)
            {
                throw new ArgumentNullException(nameof(tickets));
            }
            if (factory == null)
            {
                throw new ArgumentNullException(nameof(factory));
            }

            lock (locker)
            {
                // Skips tickets that already have a view model in the collection and builds the rest
                // with the factory; tickets with a null id always get a new one.
                var ticketViewModels = tickets.Where(t => t.Id == null || GetById(t.Id) == null).Select(factory);

                // The Where filter is lazy, so its lookups run while AddRange enumerates, still
                // inside the lock.
                AddRange(ticketViewModels);
            }
        }

        public ITicketViewModel GetOrAddById(Ticket ticket, Func<Ticket, ITicketViewModel> factory)
        {
            if (ticket == null)
            {
                throw new ArgumentNullException(nameof(ticket));
            }
            if (factory == null)
            {
                throw new ArgumentNullException(nameof(factory));
            }

            lock (locker)
            {
                ITicketViewModel vm;

                if (ticket.Id != null)
                {
                    vm = GetById(ticket.Id);
                    if (vm != null)
                    {
                        return vm;
                    }
                }

                // Reached when the id is null or not yet present; AddById's result is ignored, so
                // if the new view model's Id is already taken (for example a second null Id) it is
                // returned without being added.
                vm = factory(ticket);
                AddById(vm);

                return vm;
            }
        }

        /// <summary>
        /// If there isn't a ticket viewmodel with same id as provided one, then the provided one is added to the collection.
        /// </summary>
        /// <param name="ticket">Ticket view model</param>
        public bool AddById(ITicketViewModel ticket)
        {
            if (ticket == null)
            {
                throw new ArgumentNullException(nameof(ticket));
            }

            lock (locker)
            {
                // Compares Ids with ==, so a null Id counts as taken once any item has a null Id.
                if (GetById(ticket.Id) == null)
                {
                    Add(ticket);
                    return true;
                }

                return false;
            }
        }

        public bool HasItemWithId(string id)
        {
            lock (locker)
            {
                return this.Any(i => i.Id == id);
            }
        }

        public bool RemoveById(string id)
        {
            lock (locker)
            {
                return this.RemoveFirstWhere(t => t.Id == id);
            }
        }

        public int IndexOfById(string id)
        {
            lock (locker)
            {
                return this.FindIndex(i => i.Id == id);
            }
        }
    }
}
