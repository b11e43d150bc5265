/*
 * A pie chart view model whose data arrives as a dictionary from label to integer count.
 */
namespace CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels
{
    using System.Collections.Generic;

    public interface IIntegerPieChartViewModel : IChartViewModelBase<IChartItem<int>>
    {
        void SetData(IDictionary<string, int> data);
    }
}
