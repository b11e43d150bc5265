/*
 * Design-time product statistics view model. It returns fixed rows and totals, ignores SetData,
 * and exports null.
 */
namespace CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels.Mocks
{
    using System.Collections.Generic;
    using CyroRex.Math;
    using CyroRex.Portos.POS.Modules.StatisticsModule.Models;
    using CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels.StatsViewModels;

    public class PLUStatsViewModelMock : IPLUStatsViewModel
    {
        public string Title => "Tovary";

        /// <summary>
        /// Expression-bodied property: each read builds a new list of new items, so changes to the
        /// returned list are not kept.
        /// </summary>
        public IList<IPluStatsItem> Data => new List<IPluStatsItem>
        {
            new PluStatsItem
            {
                // The long name in the first row shows how the table handles text that does not
                // fit.
                ArticleCategoryLabel = "ALK",
                Code = 1,
                Name = "Becherovka original 0.04 s velmi dlhym nazvom, ktory sa nezmesti do ziadneho priestoru, lebo je moc dlhy.",
                Quantity = 123.43m,
                StockName = "S01",
                TotalAmount = new Money(2312_354.32m, "EUR"),
                Unit = "l",
            },
            new PluStatsItem
            {
                ArticleCategoryLabel = "ALK",
                Code = 1,
                Name = "Becherovka original 0.04",
                Quantity = 123.43m,
                StockName = "S01",
                TotalAmount = new Money(2312_354.32m, "EUR"),
                Unit = "l",
            },
            new PluStatsItem
            {
                ArticleCategoryLabel = "ALK",
                Code = 1,
                Name = "Becherovka original 0.04",
                Quantity = 123.43m,
                StockName = "S01",
                TotalAmount = new Money(2312_354.32m, "EUR"),
                Unit = "l",
            },
        };

        /// <summary>
        /// The totals are fixed values and are not derived from the Data rows.
        /// </summary>
        public decimal TotalQuantityAmount => 1000;

        public string TotalQuantityUnit => "ks";

        public Money TotalAmount => new Money(4.90m, "EUR");

        /// <summary>
        /// Ignores its input, so the displayed rows never change.
        /// </summary>
        public void SetData(IEnumerable<IPluStatsItem> data)
        {
            // do nothing on mock
        }

        /// <summary>
        /// Returns null, the same value VatAmountsChart returns when its section is switched off.
        /// </summary>
        public string GetStatsExport()
        {
            return null;
        }
    }
}
