/*
 * Maps a format token made of "#$" and a number to a PrintTextFormats value, for use by
 * PrintTextLine.
 */
using System;

namespace CyroRex.BrariVo.Models
{
    internal static class PrintTextFormatsConverter
    {
        private const string FormatPrefix = "#$";

        public static bool TryParse(string value, out PrintTextFormats result)
        {
            if (value.StartsWith(FormatPrefix) && int.TryParse(value.Substring(FormatPrefix.Length), out var i))
            {
                // Only 13, 14 and 15 are recognized; for example "#$14" yields DoubleHeight. Any
                // other number, or a missing prefix, returns false with result set to None.
                switch (i)
                {
                    case 13:
                        result = PrintTextFormats.None;
                        return true;
                    case 14:
                        result = PrintTextFormats.DoubleHeight;
                        return true;
                    case 15:
                        result = PrintTextFormats.Bold;
                        return true;
                }
            }
            result = PrintTextFormats.None;
            return false;
        }
    }
}
