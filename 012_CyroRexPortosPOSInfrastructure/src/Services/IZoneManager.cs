/*
 * Manages zones identified by name: get, list, create, update-or-create and delete, each
 * asynchronous and cancellable. Delete takes only the name and returns a Zone.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using CyroRex.mPOS.Core.Models;

    public interface IZoneManager
    {
        Task<Zone> GetAsync(string zoneName, CancellationToken cancellationToken);

        Task<IReadOnlyList<Zone>> GetAllAsync(CancellationToken cancellationToken);

        Task<Zone> CreateAsync(Zone zone, CancellationToken cancellationToken);

        Task<Zone> UpdateOrCreateAsync(Zone zone, CancellationToken cancellationToken);

        Task<Zone> DeleteAsync(string zoneName, CancellationToken cancellationToken);
    }
}
