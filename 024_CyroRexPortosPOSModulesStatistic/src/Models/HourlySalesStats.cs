/*
 * Stores one Money per hour of the day in a fixed array of 24 slots. Each slot is created from the
 * currency name alone, so callers can accumulate into any hour with +=.
 */
using System;

namespace CyroRex.Portos.POS.Modules.StatisticsModule.Models
{
	internal class HourlySalesStats : IHourlySalesStats
	{
		private readonly byte unitsCount;
		private readonly CyroRex.Math.Money[] data;

		public HourlySalesStats(string currencyName)
		{
			unitsCount = 24;
			data = new CyroRex.Math.Money[unitsCount];

			for (byte i = 0; i < unitsCount; ++i)
            {
				data[i] = new CyroRex.Math.Money(currencyName);
			}
		}

		public byte UnitsCount => unitsCount;

        public CyroRex.Math.Money this[byte timeUnit]
        {
			get
            {
                // Valid hours are 0 to 23; a byte cannot be negative, so only 24 and above throw.
                if (timeUnit >= unitsCount)
                    throw new ArgumentOutOfRangeException();

                return data[timeUnit];
			}
            set
            {
                if (timeUnit >= unitsCount)
                    throw new ArgumentOutOfRangeException();

                data[timeUnit] = value;
            }
		}
	}
}
