/*
 * Selects the daily sales reports and user names that StatsService gathers tickets for; both
 * collections start empty, and no reports means empty stats.
 */
using System.Collections.Generic;
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Modules.StatisticsModule.Services;

namespace CyroRex.Portos.POS.Modules.StatisticsModule.Models
{
	public class StatsFilter : IStatsFilter
	{
		public StatsFilter()
		{
			UsersFilter = new List<string>();
            DailySalesReports = new List<DailySalesReport>();
		}

		public ICollection<string> UsersFilter { get; set; }

		public ICollection<DailySalesReport> DailySalesReports { get; set; }
	}
}
