/*
 * Picks a format string by count and fills {0} with the number. A count of 1 uses formatOne, and 2
 * to 4 use formatFew. Zero uses formatZero, or formatMany when that is null. Every other value,
 * negatives included, uses formatMany.
 */
using System;

namespace CyroRex.Portos.POS.Common.Extensions
{
	public static class StringExtensions
	{
		public static string Pluralize(this int value, string formatOne, string formatFew, string formatMany, string formatZero = null)
		{
			if (formatOne == null) { throw new ArgumentNullException(nameof(formatOne)); }
			if (formatFew == null) { throw new ArgumentNullException(nameof(formatFew)); }
			if (formatMany == null) { throw new ArgumentNullException(nameof(formatMany)); }

			string format;
			switch (value)
			{
				case 0:
					format = formatZero ?? formatMany;
					break;
				case 1:
					format = formatOne;
					break;
				// Only these exact values select formatFew; 12, 22 and 25 all use formatMany.
				case 2:
				case 3:
				case 4:
					format = formatFew;
					break;
				default:
					format = formatMany;
					break;
			}

			return string.Format(format, value);
		}


	}
}
