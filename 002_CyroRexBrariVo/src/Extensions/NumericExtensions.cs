/*
 * Converts between integer minor units and decimals. AsDecimal(12345, 2) gives 123.45, and
 * AsInt(123.455m, 2) rounds away from zero to 123.46 and returns 12346.
 */
using System;

namespace CyroRex.BrariVo.Extensions
{
	public static class NumericExtensions
	{
		public static Decimal AsDecimal(this Int32 self, Byte decimalPlaces)
			=> (Decimal)self / (Decimal)(Math.Pow(10, decimalPlaces));

		public static Int32 AsInt(this Decimal self, Byte decimalPlaces)
			=> (Int32)(Math.Round(self, decimalPlaces, MidpointRounding.AwayFromZero) * (Decimal)Math.Pow(10, decimalPlaces));
	}
}
