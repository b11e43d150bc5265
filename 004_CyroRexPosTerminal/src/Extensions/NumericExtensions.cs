/*
 * Converts between decimal amounts and integers scaled by a power of ten.
 */
using System;

namespace CyroRex.PosTerminal.Extensions
{
    public static class NumericExtensions
    {
        public static decimal FromInteger(this ulong self, byte decimalPlaces)
        {
            // For example, 1234 with 2 places gives 12.34.
            return self / (decimal)Math.Pow(10, decimalPlaces);
        }

        public static ulong AsUInt64(this decimal self, byte decimalPlaces)
        {
            // Rounds half away from zero before scaling, so 12.345 with 2 places becomes 12.35 and
            // then 1235.
            return (ulong)(Math.Round(self, decimalPlaces, MidpointRounding.AwayFromZero) * (decimal)Math.Pow(10, decimalPlaces));
        }
    }
}
