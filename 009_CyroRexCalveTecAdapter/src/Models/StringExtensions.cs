/*
 * Parsing helpers for strings: splitting into lines, decimal parsing, and date parsing against an
 * exact format. Both parsers use the invariant culture when no provider is given, and on failure
 * they throw InvalidOperationException that quotes the input, instead of returning a flag.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CyroRex.CalveTecAdapter.Models
{
    internal static class StringExtensions
    {
        public static IReadOnlyList<string> SplitToLines(
            this string self, StringSplitOptions options = StringSplitOptions.None) =>
            self != null ? self.Split(new[] { "\r\n", "\n" }, options) : throw new ArgumentNullException(nameof(self));

        public static decimal ParseToDecimal(
            this string self,
            NumberStyles numberStyles = NumberStyles.Number,
            IFormatProvider formatProvider = null)
        {
            // NumberStyles.Number allows a sign, thousands separators and a decimal point, so with
            // the invariant culture "1,234.50" parses to 1234.50.
            if (!decimal.TryParse(self, numberStyles, formatProvider ?? CultureInfo.InvariantCulture, out var result))
            {
                throw new InvalidOperationException($"Value '{self}' could not be parsed to decimal.");
            }

            return result;
        }

        public static DateTime ParseToDateTime(
            this string self,
            string format,
            IFormatProvider formatProvider = null,
            DateTimeStyles dateTimeStyles = DateTimeStyles.AssumeLocal)
        {
            if (string.IsNullOrWhiteSpace(format))
            {
                throw new ArgumentException("Invalid date time format.", nameof(format));
            }

            if (!DateTime.TryParseExact(
                    self,
                    format,
                    formatProvider ?? CultureInfo.InvariantCulture,
                    dateTimeStyles,
                    out var result))
            {
                throw new InvalidOperationException($"Value '{self}' could not be parsed as date with format '{format}'.");
            }

            return result;
        }
    }
}
