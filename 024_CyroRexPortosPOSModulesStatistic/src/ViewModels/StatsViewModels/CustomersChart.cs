/*
 * A MoneyPieChartViewModel for customers. SetData passes the stats' Customers data to the
 * inherited SetData. GetStatsExport returns the base chart's export text only while the customers
 * print section is enabled and returns null otherwise. The principal argument is not used.
 */
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.StatisticsModule.Configuration;
using CyroRex.Portos.POS.Modules.StatisticsModule.Resources;
using System;

namespace CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels.StatsViewModels
{
    internal class CustomersChart : MoneyPieChartViewModel, IStatisticsViewModel
    {
        private readonly IStatisticsModuleSettings settings;

        public CustomersChart(IStatisticsModuleSettings settings) : base(StatsUiMessages.lbl_customersStats)
        {
            this.settings = settings ?? throw new System.ArgumentNullException(nameof(settings));
        }

        public void SetData(IStats stats)
        {
            SetData(stats.Customers);
        }

        public string GetStatsExport(Principal principal)
        {
            if (!settings.PrintCustomersSection)
                return null;

            return GetStatsExport();
        }
    }
}
