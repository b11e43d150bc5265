// Stand-in for the product's CyroRex.mPOS.Core.Helpers.RoundingHelper: cash rounding of an amount to a step such as 0.05.
using System;
using CyroRex.Math;

namespace CyroRex.mPOS.Core.Helpers
{
    public static class RoundingHelper
    {
        /// <summary>
        /// The amount rounded to the nearest multiple of the threshold, halves away from zero
        /// (12.37 at 0.05 gives 12.35, 12.38 gives 12.40); a threshold of 0 leaves it as it is.
        /// </summary>
        public static Money RoundAmount(Money amount, decimal threshold)
        {
            if (threshold < decimal.Zero)
                throw new ArgumentOutOfRangeException(nameof(threshold));
            if (threshold == decimal.Zero)
                return amount;
            var steps = decimal.Round(amount.Amount / threshold, 0, MidpointRounding.AwayFromZero);
            return new Money(steps * threshold, amount.CurrencyLabel);
        }

        /// <summary>What rounding adds to the amount: negative when it rounds down.</summary>
        public static Money GetRoundingAmount(Money amount, decimal threshold)
        {
            return RoundAmount(amount, threshold) - amount;
        }
    }
}
