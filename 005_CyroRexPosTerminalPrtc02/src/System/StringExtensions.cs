/*
 * Provides string helpers for fixed-width fields. Crop cuts text to a maximum length, and
 * CropAndRightAlign crops and then pads on the right, so "ab" with length 4 and '0' gives "ab00".
 */
using System;
using System.Text.RegularExpressions;

namespace System
{
	internal static class StringExtensions
	{
		public static string Crop(this string self, int maxLength)
		{
			return self.Substring(0, Math.Min(self.Length, maxLength));
		}

		public static string CropAndRightAlign(this string self, int minLength, int maxLength, char paddingChar)
		{
			return self.Crop(maxLength).PadRight(minLength, paddingChar);
		}

		public static string CropAndRightAlign(this string self, int length, char paddingChar)
		{
			return self.CropAndRightAlign(length, length, paddingChar);
		}

		/// <remarks>
		/// In Ingenico driver documentation descriped as <c>IS_ALPHAN</c> - CSV only.
		/// </remarks>
		public static bool IsAlphaNumeric(this string self)
		{
			// Returns true when no character falls outside ASCII letters and digits, so an empty
			// string also passes.
			return !Regex.IsMatch(self, @"[^a-zA-Z0-9]");
		}
	}
}
