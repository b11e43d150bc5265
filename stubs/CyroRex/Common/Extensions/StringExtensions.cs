// Stand-in for the maker's CyroRex.Common.Extensions string helpers.
using System;
using System.Globalization;

namespace CyroRex.Common.Extensions
{
    public static class StringExtensions
    {
        public static string FormatWith(this string format, params object[] args)
        {
            return string.Format(CultureInfo.CurrentCulture, format, args);
        }

        public static bool IsNullOrEmpty(this string self)
        {
            return string.IsNullOrEmpty(self);
        }

        public static bool IsNotNullNorEmpty(this string self)
        {
            return !string.IsNullOrEmpty(self);
        }

        public static string AsNullIfEmpty(this string self)
        {
            return string.IsNullOrEmpty(self) ? null : self;
        }

        public static string AsNullIfWhiteSpace(this string self)
        {
            return string.IsNullOrWhiteSpace(self) ? null : self;
        }

        /// <summary>
        /// Cuts the text to at most maxLength characters; a shorter text is returned as it is.
        /// </summary>
        public static string Crop(this string self, int maxLength)
        {
            return self.Length <= maxLength ? self : self.Substring(0, maxLength);
        }
    }
}
