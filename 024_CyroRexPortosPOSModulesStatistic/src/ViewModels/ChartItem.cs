/*
 * Chart value with a display color and description added to the base amount and percentage.
 */
using CyroRex.Portos.POS.Modules.StatisticsModule.Models;

namespace CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels
{
    internal class ChartItem<T> : ChartItemBase<T>, IChartItem<T>
    {
        public string Color { get; set; }
        public string Description { get; set; }
    }
}
