/*
 * An IntegerPieChartViewModel filled from the stats' UserTicketCounts. SetData forwards that data
 * to the base chart. GetStatsExport returns the inherited export while the user tickets count
 * print section is enabled and null when it is not. The principal is ignored.
 */
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.StatisticsModule.Configuration;
using CyroRex.Portos.POS.Modules.StatisticsModule.Resources;
using System;

namespace CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels.StatsViewModels
{
    internal class UserTicketsCountChart : IntegerPieChartViewModel, IStatisticsViewModel
    {
        private readonly IStatisticsModuleSettings settings;

        public UserTicketsCountChart(IStatisticsModuleSettings settings) : base(StatsUiMessages.lbl_userTicketsCountSalesStats)
        {
            this.settings = settings ?? throw new System.ArgumentNullException(nameof(settings));
        }

        public void SetData(IStats stats)
        {
            SetData(stats.UserTicketCounts);
        }

        public string GetStatsExport(Principal principal)
        {
            if (!settings.PrintUserTicketsCountSection)
                return null;

            return GetStatsExport();
        }
    }
}
