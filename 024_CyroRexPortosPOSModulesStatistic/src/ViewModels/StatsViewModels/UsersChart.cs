/*
 * A MoneyPieChartViewModel over the stats' UserSales data. GetStatsExport returns the base chart's
 * export only when the users print section is enabled and null when it is disabled. The principal
 * argument is unused.
 */
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.StatisticsModule.Configuration;
using CyroRex.Portos.POS.Modules.StatisticsModule.Resources;
using System;

namespace CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels.StatsViewModels
{
    internal class UsersChart : MoneyPieChartViewModel, IStatisticsViewModel
    {
        private readonly IStatisticsModuleSettings settings;

        public UsersChart(IStatisticsModuleSettings settings) : base(StatsUiMessages.lbl_userSalesStats)
        {
            this.settings = settings ?? throw new System.ArgumentNullException(nameof(settings));
        }

        public void SetData(IStats stats)
        {
            SetData(stats.UserSales);
        }

        public string GetStatsExport(Principal principal)
        {
            if (!settings.PrintUsersSection)
                return null;

            return GetStatsExport();
        }
    }
}
