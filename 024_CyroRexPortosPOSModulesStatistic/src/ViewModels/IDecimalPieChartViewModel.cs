/*
 * A pie chart view model whose data arrives as a dictionary from label to decimal.
 */
namespace CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels
{
    using System.Collections.Generic;

    public interface IDecimalPieChartViewModel : IChartViewModelBase<IChartItem<decimal>>
    {
        void SetData(IDictionary<string, decimal> data);
    }
}
