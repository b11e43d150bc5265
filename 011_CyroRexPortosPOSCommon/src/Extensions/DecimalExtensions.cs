/*
 * Reads a decimal's scale, the digit count it stores after the point: 1.50m gives 2, 1m gives 0.
 */
using System;

namespace CyroRex.Portos.POS.Common.Extensions
{
	public static class DecimalExtensions
	{
		public static int GetDecimalPlaces(this decimal self)
		{
			// Using rawData from decimal.GetBits(*)

			return BitConverter.GetBytes(decimal.GetBits(self)[3])[2];
		}
	}
}
