/*
 * Parses scale text to decimal, treating a comma the same as a period.
 */
using System;
using System.Globalization;

namespace CyroRex.PosScale.Extensions
{
    internal static class StringExtensions
    {
        public static decimal ParseToDecimal(this string self,
            NumberStyles numberStyles = NumberStyles.Number,
            IFormatProvider formatProvider = default)
        {
            // Commas become periods before parsing with the invariant culture by default, so "1,5"
            // yields 1.5.
            self = self.Replace(',', '.');

            if (!decimal.TryParse(self, numberStyles, formatProvider ?? CultureInfo.InvariantCulture, out decimal result))
            {
                throw new InvalidOperationException($"Value '{self}' could not be parsed to decimal.");
            }

            return result;
        }
    }
}
