/*
 * A DecimalPieChartViewModel filled from the stats' UserQuantities. GetStatsExport returns the
 * base chart's export only when the user quantities print section is enabled and null otherwise.
 * The principal argument is not consulted.
 */
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.StatisticsModule.Configuration;
using CyroRex.Portos.POS.Modules.StatisticsModule.Resources;
using System;

namespace CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels.StatsViewModels
{
    internal class UserQuantitiesChart : DecimalPieChartViewModel, IStatisticsViewModel
    {
        private readonly IStatisticsModuleSettings settings;

        public UserQuantitiesChart(IStatisticsModuleSettings settings) : base(StatsUiMessages.lbl_userQuantitiesSalesStats)
        {
            this.settings = settings ?? throw new System.ArgumentNullException(nameof(settings));
        }

        public void SetData(IStats stats)
        {
            SetData(stats.UserQuantities);
        }

        public string GetStatsExport(Principal principal)
        {
            if (!settings.PrintUserQuantititesSection)
                return null;

            return GetStatsExport();
        }
    }
}
