/*
 * Adds a ticket item view model to a collection, folding it into the first existing item that can
 * merge with it instead of adding a new line.
 */
using System;
using System.Linq;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Models;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Extensions
{
    internal static class TicketItemViewModelCollectionExtensions
    {
        public static void MergeOrAdd(this TicketItemViewModelCollection ticketItems, ITicketItemViewModel ticketItemViewModel, decimal maxQuantity)
        {
            if (ticketItems is null)
            {
                throw new ArgumentNullException(nameof(ticketItems));
            }

            if (ticketItemViewModel is null)
            {
                throw new ArgumentNullException(nameof(ticketItemViewModel));
            }

            // Only the first match is used. With a limit of 5 and existing lines of 4 and 1 of the
            // same product, adding 1 merges into the 4 (4+1=5).
            var toMerge = ticketItems.FirstOrDefault(i => i.IsMergeable(ticketItemViewModel, maxQuantity));

            if (toMerge != null)
            {
                toMerge.Merge(ticketItemViewModel, maxQuantity);
                return;
            }

            // With no match, including an empty collection, the given view model instance itself
            // is added.
            ticketItems.Add(ticketItemViewModel);
        }
    }
}
