/*
 * Design-time totals section. It shows five tiles with preformatted text, ignores SetData and
 * exports null.
 */
namespace CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels.Mocks
{
    using System.Collections.ObjectModel;
    using CyroRex.Portos.POS.Infrastructure.Services;

    /// <summary>
    /// Lists IStatisticsViewModel next to ITotalAmountStatsViewModel, which already extends it, so
    /// this has no further effect.
    /// </summary>
    internal class TotalAmountsStatsViewModelMock : ITotalAmountStatsViewModel, IStatisticsViewModel
    {
        #region Constructors

        public TotalAmountsStatsViewModelMock()
        {
            // Tile values are ready-made strings, not computed from any IStats.
            this.Items = new ObservableCollection<TileViewModel>
            {
                new TileViewModel("Celkový obrat", "1024.90 EUR"),
                new TileViewModel("Počet dokladov", "230"),
                new TileViewModel("Priemerný počet položiek na účet", "1.23"),
                new TileViewModel("Priemerný obrat na účet", "9.12 EUR"),
                new TileViewModel("Priemerný obrat položku účtu", "7.12 EUR"),
            };
        }

        #endregion Constructors

        public ObservableCollection<TileViewModel> Items { get; set; }

        /// <summary>
        /// Ignores stats, so the tiles stay as built in the constructor.
        /// </summary>
        public void SetData(IStats stats)
        {
        }

        /// <summary>
        /// Returns null for every principal.
        /// </summary>
        public string GetStatsExport(Principal principal)
        {
            return null;
        }
    }
}
