/*
 * A statistics section shown as a collection of tiles.
 */
namespace CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels
{
    using System.Collections.ObjectModel;

    public interface ITotalAmountStatsViewModel : IStatisticsViewModel
    {
        ObservableCollection<TileViewModel> Items { get; }
    }
}
