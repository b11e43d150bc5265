/*
 * Computes statistics for a filter asynchronously. The caller's cancellation token is passed
 * through to the computation.
 */
namespace CyroRex.Portos.POS.Modules.StatisticsModule.Services
{
    using System.Threading;
    using System.Threading.Tasks;
    using CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels;

    public interface IStatsService
    {
        Task<IStats> GetStatsAsync(IStatsFilter filter, CancellationToken cancellationToken);
    }
}
