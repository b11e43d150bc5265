/*
 * A MoneyPieChartViewModel over the stats' Payments data. SetData forwards that data to the base
 * chart. GetStatsExport returns the base export only while the payment types print section is on
 * and null when it is off. The principal argument is not used.
 */
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.StatisticsModule.Configuration;
using CyroRex.Portos.POS.Modules.StatisticsModule.Resources;
using System;

namespace CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels.StatsViewModels
{
    internal class PaymentTypesChart : MoneyPieChartViewModel, IStatisticsViewModel
    {
        private readonly IStatisticsModuleSettings settings;

        public PaymentTypesChart(IStatisticsModuleSettings settings) : base(StatsUiMessages.lbl_paymentTypesStats)
        {
            this.settings = settings ?? throw new System.ArgumentNullException(nameof(settings));
        }

        public void SetData(IStats stats)
        {
            SetData(stats.Payments);
        }

        public string GetStatsExport(Principal principal)
        {
            if (!settings.PrintPaymentTypesSection)
                return null;

            return GetStatsExport();
        }
    }
}
