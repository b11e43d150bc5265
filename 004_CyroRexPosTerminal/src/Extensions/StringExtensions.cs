/*
 * Fits strings to fixed-width fields by cutting them to a maximum length and right-padding them to
 * a minimum length.
 */
using System;

namespace CyroRex.PosTerminal.Extensions
{
    public static class StringExtensions
    {
        public static string Crop(this string self, int maxLength)
        {
            // Math.Min keeps Substring in range when the string is already shorter than maxLength.
            return self.Substring(0, Math.Min(self.Length, maxLength));
        }

        public static string CropAndPadRight(this string self, int minLength, int maxLength, char paddingChar)
        {
            // Crops first, then pads: with min 4, max 4 and '0', "ABCDEF" gives "ABCD" and "AB"
            // gives "AB00".
            return self.Crop(maxLength).PadRight(minLength, paddingChar);
        }

        public static string CropAndPadRight(this string self, int length, char paddingChar)
        {
            return self.CropAndPadRight(length, length, paddingChar);
        }
    }
}
