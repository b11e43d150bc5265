/*
 * Design-time users-discount chart that loads three fixed discount rows through the base SetData
 * using the shared settings mock.
 */
namespace CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels.Mocks
{
    using System.Collections.Generic;
    using CyroRex.Math;
    using CyroRex.Portos.POS.Modules.StatisticsModule.Models;
    using CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels.StatsViewModels;

    internal class UsersDiscountChartMock : UsersDiscountChart
    {
        public UsersDiscountChartMock()
            : base(StatisticsModuleSettingsMock.Instance)
        {
            // Each row takes a name and a currency label, then counts and a total discount in the
            // same currency.
            this.SetData(new List<DiscountStatsItem>
            {
                new DiscountStatsItem("Janka", "EUR")
                {
                    DiscountedTicketItemsCount = 15,
                    DiscountedTicketsCount = 5,
                    TotalDiscountAmount = new Money(123.45m, "EUR"),
                },
                new DiscountStatsItem("Vierka", "EUR")
                {
                    DiscountedTicketItemsCount = 54,
                    DiscountedTicketsCount = 125,
                    TotalDiscountAmount = new Money(456.78m, "EUR"),
                },
                new DiscountStatsItem("Jozef", "EUR")
                {
                    DiscountedTicketItemsCount = 62,
                    DiscountedTicketsCount = 4,
                    TotalDiscountAmount = new Money(789.90m, "EUR"),
                },
            });
        }
    }
}
