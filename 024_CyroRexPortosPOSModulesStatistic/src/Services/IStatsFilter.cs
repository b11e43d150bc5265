/*
 * Input to a statistics query: the daily sales reports to take in and the user names to limit it
 * to.
 */
namespace CyroRex.Portos.POS.Modules.StatisticsModule.Services
{
    using System.Collections.Generic;
    using CyroRex.mPOS.Core.Models;

    public interface IStatsFilter
    {
        ICollection<DailySalesReport> DailySalesReports { get; }

        ICollection<string> UsersFilter { get; }
    }
}
