/*
 * A chart entry for one hour of sales, carrying a Money amount and its percentage share.
 */
namespace CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels
{
    using CyroRex.Portos.POS.Modules.StatisticsModule.Models;

    public interface IHourlyChartItem : IChartItemBase<CyroRex.Math.Money>
    {
        byte Hour { get; }
    }
}
