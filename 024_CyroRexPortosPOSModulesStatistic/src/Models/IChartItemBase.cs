/*
 * A chart entry: its value of a generic type plus its share of the chart total as a percentage.
 */
namespace CyroRex.Portos.POS.Modules.StatisticsModule.Models
{
    public interface IChartItemBase<T>
    {
        #region Properties

        T Amount { get; }

        decimal Percentage { get; }

        #endregion Properties
    }
}
