/*
 * A chart view model that loads its items from per-time-unit sales stats.
 */
namespace CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels
{
    using CyroRex.Portos.POS.Modules.StatisticsModule.Models;

    public interface IHourlyChartViewModel : IChartViewModelBase<IHourlyChartItem>
    {
        void SetData(IHourlySalesStats data);
    }
}
