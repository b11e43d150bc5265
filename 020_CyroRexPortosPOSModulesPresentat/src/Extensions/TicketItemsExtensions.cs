/*
 * Merge-or-add on plain TicketItems: an incoming item is folded into the first existing item that
 * can merge with it, otherwise appended.
 */
using System;
using System.Linq;
using CyroRex.mPOS.Core.Models;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Extensions
{
    internal static class TicketItemsExtensions
    {
        public static void MergeOrAdd(this TicketItems self, TicketItem ticketItem, decimal maxQuantity)
        {
            if (self == null)
            {
                throw new ArgumentNullException(nameof(self));
            }

            if (ticketItem == null)
            {
                throw new ArgumentNullException(nameof(ticketItem));
            }

            var toMerge = self.FirstOrDefault(i => i.IsMergeable(ticketItem, maxQuantity));

            if (toMerge != null)
            {
                // Quantities are summed with Quantity's + operator and the incoming item is not
                // added; with no match, including an empty list, it is appended.
                toMerge.Quantity += ticketItem.Quantity;
                return;
            }

            self.Add(ticketItem);
        }
    }
}
