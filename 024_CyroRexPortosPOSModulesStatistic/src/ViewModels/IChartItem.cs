/*
 * A chart entry that adds a color string and legend text. VatAmountsChart parses the color with
 * OxyColor.Parse to fill the matching slice.
 */
namespace CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels
{
    using CyroRex.Portos.POS.Modules.StatisticsModule.Models;

    public interface IChartItem<T> : IChartItemBase<T>
    {
        #region Properties

        string Color { get; }

        string Description { get; }

        #endregion Properties
    }
}
