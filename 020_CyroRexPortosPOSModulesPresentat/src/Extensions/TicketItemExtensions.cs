using System;
using CyroRex.mPOS.Core.Models;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Extensions
{
    internal static class TicketItemExtensions
    {
        /// <summary>
        /// Lines merge only when discount, comment, unit, unit price and product all match and the
        /// summed amount stays within maxQuantity, e.g. 3 + 2 with a limit of 5 merges but 3 + 3
        /// does not. A maxQuantity of 0 means no limit.
        /// </summary>
        public static bool IsMergeable(this TicketItem self, TicketItem ticketItem, decimal maxQuantity)
        {
            if (self == null)
            {
                throw new ArgumentNullException(nameof(self));
            }

            if (ticketItem == null)
            {
                throw new ArgumentNullException(nameof(ticketItem));
            }

            return self.DiscountRate == ticketItem.DiscountRate &&
                (self.Comment == ticketItem.Comment) &&
                self.Quantity.Unit == ticketItem.Quantity.Unit &&
                self.UnitPriceBrutto == ticketItem.UnitPriceBrutto &&
                self.Plu.Equals(ticketItem.Plu) &&
                (maxQuantity == decimal.Zero || (self.Quantity.Amount + ticketItem.Quantity.Amount) <= maxQuantity);

        }
    }
}
