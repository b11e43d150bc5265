/*
 * One product row in the product statistics: identifying code, name, category and stock, plus
 * quantity, unit and amounts.
 */
namespace CyroRex.Portos.POS.Modules.StatisticsModule.Models
{
    using CyroRex.Math;

    public interface IPluStatsItem
    {
        int Code { get; }

        string Name { get; }

        string ArticleCategoryLabel { get; }

        string StockName { get; }

        /// <summary>
        /// Quantity, Unit and TotalAmount are settable, while the identifying fields are read-only.
        /// </summary>
        decimal Quantity { get; set; }

        string Unit { get; set; }

        Money AverageUnitPrice { get; }

        Money TotalAmount { get; set; }
    }
}
