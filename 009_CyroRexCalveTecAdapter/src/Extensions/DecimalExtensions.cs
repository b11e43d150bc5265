using System;

namespace CyroRex.CalveTecAdapter.Extensions
{
    public static class DecimalExtensions
    {
        /// <summary>
        /// Number of decimal places the value is stored with, trailing zeros included: 1.50m gives 2.
        /// </summary>
        public static int GetScale(this decimal self) => (decimal.GetBits(self)[3] >> 16) & 0xFF;

        /// <summary>
        /// The value rounded (midpoint away from zero) or padded with zeros to the given number of decimal places.
        /// </summary>
        public static decimal SetScale(this decimal self, int scale) =>
            Math.Round(self, scale, MidpointRounding.AwayFromZero) + new decimal(0, 0, 0, false, (byte)scale);

        /// <summary>
        /// Length of the value's text in the given format: -12.5m gives 5 in the invariant culture.
        /// </summary>
        public static int GetStringLength(this decimal self, IFormatProvider provider) => self.ToString(provider).Length;
    }
}
