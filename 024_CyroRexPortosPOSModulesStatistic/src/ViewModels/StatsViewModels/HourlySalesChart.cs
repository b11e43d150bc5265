/*
 * An HourlyChartViewModel fed from the Hours part of the stats. GetStatsExport returns the
 * inherited export text when the hours print section is enabled and null when it is disabled. The
 * principal argument is ignored, so the output does not depend on the user's role.
 */
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.StatisticsModule.Configuration;
using CyroRex.Portos.POS.Modules.StatisticsModule.Resources;
using System;

namespace CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels.StatsViewModels
{
    internal class HourlySalesChart : HourlyChartViewModel, IStatisticsViewModel
    {
        private readonly IStatisticsModuleSettings settings;

        public HourlySalesChart(IStatisticsModuleSettings settings) : base(StatsUiMessages.lbl_hourlySalesStats)
        {
            this.settings = settings ?? throw new System.ArgumentNullException(nameof(settings));
        }

        public void SetData(IStats stats)
        {
            SetData(stats.Hours);
        }

        public string GetStatsExport(Principal principal)
        {
            if (!settings.PrintHoursSection)
                return null;

            return GetStatsExport();
        }
    }
}
