/*
 * Immutable pair of start and end times; the constructor does not check that From comes before To.
 */
using System;

namespace CyroRex.Portos.POS.Modules.StatisticsModule.Models
{
	public class DateTimeRange
	{
		private readonly DateTime from;
		private readonly DateTime to;

		public DateTimeRange(DateTime from, DateTime to)
		{
			this.from = from;
			this.to = to;
		}

		public DateTime From => from;
		public DateTime To => to;
	}
}
