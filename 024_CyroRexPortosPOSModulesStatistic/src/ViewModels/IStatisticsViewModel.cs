/*
 * A statistics section that loads itself from a computed IStats and renders its export text for a
 * principal.
 */
namespace CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels
{
    using CyroRex.Portos.POS.Infrastructure.Services;

    public interface IStatisticsViewModel
    {
        void SetData(IStats stats);

        string GetStatsExport(Principal principal);
    }
}
