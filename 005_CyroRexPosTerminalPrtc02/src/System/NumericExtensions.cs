/*
 * Converts between decimal amounts and scaled integers. With 2 decimal places, AsUInt64 rounds
 * 12.345m away from zero to 12.35, giving 1235, and FromInteger turns 1235 back into 12.35.
 */
using System;

namespace System
{
	public static class NumericExtensions
	{
		public static decimal FromInteger(this ulong self, byte decimalPlaces)
		{
			return (decimal)self / (decimal)Math.Pow(10, decimalPlaces);
		}

		public static ulong AsUInt64(this decimal self, byte decimalPlaces)
		{
			return (ulong)(System.Math.Round(self, decimalPlaces, MidpointRounding.AwayFromZero) * (decimal)System.Math.Pow(10, decimalPlaces));
		}
	}
}
