using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.StatisticsModule.Configuration;
using CyroRex.Portos.POS.Modules.StatisticsModule.Resources;
using System;

namespace CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels.StatsViewModels
{
    /// <summary>
    /// Pie chart of stock values; printing is governed by a settings flag.
    /// </summary>
    internal class StocksChart : MoneyPieChartViewModel, IStatisticsViewModel
    {
        private readonly IStatisticsModuleSettings settings;

        public StocksChart(IStatisticsModuleSettings settings) : base(StatsUiMessages.lbl_stocksStats)
        {
            this.settings = settings ?? throw new System.ArgumentNullException(nameof(settings));
        }

        public void SetData(IStats stats)
        {
            SetData(stats.Stocks);
        }

        /// <summary>
        /// Returns null when the stocks section is disabled; the principal is ignored.
        /// </summary>
        public string GetStatsExport(Principal principal)
        {
            if (!settings.PrintStocksSection)
                return null;

            return GetStatsExport();
        }
    }
}
