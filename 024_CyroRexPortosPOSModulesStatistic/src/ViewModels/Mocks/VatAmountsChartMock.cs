/*
 * Design-time VAT chart that loads three rows at 20, 10 and 0 percent through
 * VatAmountsChart.SetData using the shared settings mock.
 */
namespace CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels.Mocks
{
    using System.Collections.Generic;
    using CyroRex.Math;
    using CyroRex.mPOS.Core.Models;
    using CyroRex.Portos.POS.Modules.StatisticsModule.Models;
    using CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels.StatsViewModels;

    internal class VatAmountsChartMock : VatAmountsChart
    {
        public VatAmountsChartMock()
            : base(StatisticsModuleSettingsMock.Instance)
        {
            // SetData orders the rows by TotalAmount descending, so the 0% row (789.90) comes
            // first. The total is 1370.13, which gives shares of 57.65%, 33.34% and 9.01%.
            this.SetData(new List<VatAmountStatsItem>
            {
                new VatAmountStatsItem((VatRate)20m, "EUR")
                {
                    TotalAmount = new Money(123.45m, "EUR"),
                    VatAmount = new Money(102.87m, "EUR"),
                },
                new VatAmountStatsItem((VatRate)10m, "EUR")
                {
                    TotalAmount = new Money(456.78m, "EUR"),
                    VatAmount = new Money(415.25m, "EUR"),
                },
                new VatAmountStatsItem((VatRate)0m, "EUR")
                {
                    TotalAmount = new Money(789.90m, "EUR"),
                    VatAmount = new Money(0m, "EUR"),
                },
            });
        }
    }
}
