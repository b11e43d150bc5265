/*
 * Amounts of sales per time unit, read through an indexer bounded by UnitsCount.
 */
namespace CyroRex.Portos.POS.Modules.StatisticsModule.Models
{
    using CyroRex.Math;

    public interface IHourlySalesStats
    {
        byte UnitsCount { get; }

        Money this[byte timeUnit] { get; }
    }
}
