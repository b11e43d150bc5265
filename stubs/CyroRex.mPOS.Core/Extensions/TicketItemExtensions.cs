// Stand-in for the product's CyroRex.mPOS.Core.Extensions: helpers on the model the parts call as extensions.
using System;
using CyroRex.mPOS.Core.Models;

namespace CyroRex.mPOS.Core.Extensions
{
    public static class TicketItemExtensions
    {
        /// <summary>A line whose whole quantity was moved or removed.</summary>
        public static bool HasZeroQuantity(this TicketItem self)
        {
            if (self == null)
                throw new ArgumentNullException(nameof(self));
            return self.Quantity.Amount == decimal.Zero;
        }
    }
}
