/*
 * A pie chart view model whose data arrives as a dictionary from label to Money amount.
 */
namespace CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels
{
    using System.Collections.Generic;
    using CyroRex.Math;

    public interface IMoneyPieChartViewModel : IChartViewModelBase<IChartItem<Money>>
    {
        void SetData(IDictionary<string, Money> data);
    }
}
