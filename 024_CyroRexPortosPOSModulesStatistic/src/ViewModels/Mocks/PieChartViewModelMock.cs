/*
 * Design-time pie chart that loads twelve fixed EUR amounts through the real money pie chart
 * SetData, so the chart shows populated slices.
 */
namespace CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels.Mocks
{
    using System.Collections.Generic;
    using CyroRex.Math;

    internal class PieChartViewModelMock : MoneyPieChartViewModel
    {
        #region Constructors

        public PieChartViewModelMock()
            : this("Title")
        {
        }

        public PieChartViewModelMock(string title)
            : base(title)
        {
            // Labels are dictionary keys, so each must be unique or the initializer throws
            // ArgumentException.
            this.SetData(new Dictionary<string, Money>
            {
                { "MNU", new Money(43.01m, "EUR") }, {"PIZ", new Money(24.29m, "EUR") }, {"CES", new Money(20.01m, "EUR") },
                {"KAV", new Money(19.99m, "EUR") }, {"POL", new Money(17.00m, "EUR") }, {"JED", new Money(16.98m, "EUR") },
                {"ZAK", new Money(14.98m, "EUR") }, {"LIK", new Money(12.24m, "EUR") }, {"ALK", new Money(09.41m, "EUR") },
                {"ČAJ", new Money(07.42m, "EUR") }, {"CIG", new Money(03.29m, "EUR") }, {"OST", new Money(01.99m, "EUR") },
            });
        }

        #endregion Constructors
    }
}
