/*
 * Holds one chart value and its percentage share of the whole.
 */
namespace CyroRex.Portos.POS.Modules.StatisticsModule.Models
{
    internal class ChartItemBase<T> : IChartItemBase<T>
    {
        public T Amount { get; set; }
        public decimal Percentage { get; set; }
    }
}
