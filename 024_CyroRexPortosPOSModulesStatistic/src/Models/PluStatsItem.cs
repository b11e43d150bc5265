/*
 * Aggregated sales line for one PLU, filled in by StatsService, with an average unit price derived
 * from the stored totals.
 */
using System;

namespace CyroRex.Portos.POS.Modules.StatisticsModule.Models
{
    internal class PluStatsItem : IPluStatsItem
    {
        public int Code { get; set; }

        public string Name { get; set; }

        public string ArticleCategoryLabel { get; set; }
        
        public string StockName { get; set; }

        public decimal Quantity { get; set; }

        public Math.Money TotalAmount { get; set; }

        public string Unit { get; set; }

        public Math.Money AverageUnitPrice
        {
            get
            {
                var quantity = Quantity;
                var totalAmount = TotalAmount;

                // Zero quantity yields zero instead of dividing by zero; e.g. TotalAmount 12.50
                // over Quantity 2.5 gives 5.00, in TotalAmount's currency.
                var averageUnitPriceAmount = quantity == decimal.Zero ? decimal.Zero : totalAmount.Amount / quantity;
                var averageUnitPriceCurrencyLabel = totalAmount.CurrencyLabel;

                return new Math.Money(averageUnitPriceAmount, averageUnitPriceCurrencyLabel);
            }
        }
    }
}
