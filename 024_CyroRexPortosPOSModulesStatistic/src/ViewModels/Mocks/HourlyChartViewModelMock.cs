/*
 * Design-time hourly chart that fills every time unit with a random EUR amount and loads it
 * through the real SetData.
 */
namespace CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels.Mocks
{
    using System;
    using CyroRex.Portos.POS.Modules.StatisticsModule.Models;

    internal class HourlyChartViewModelMock : HourlyChartViewModel
    {
        #region Constructors

        public HourlyChartViewModelMock()
            : this("Title")
        {
        }

        public HourlyChartViewModelMock(string title)
            : base(title)
        {
            var unitsData = new HourlySalesStats("EUR");
            var random = new Random();
            for (byte i = 0; i < unitsData.UnitsCount; i++)
            {
                // Next(1000) gives 0 to 999, and the integer division by 10 runs before the cast.
                // For example, 537 becomes 53 and then 53.99, so amounts range from 0.99 to 99.99.
                var amount = (decimal)(random.Next(1000) / (10)) + 0.99m;
                unitsData[i] = new CyroRex.Math.Money(amount, "EUR");
            }

            this.SetData(unitsData);
        }

        #endregion Constructors
    }
}
