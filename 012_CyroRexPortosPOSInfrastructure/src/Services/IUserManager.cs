/*
 * Lists all or only active user profiles, and inherits the Changed event from
 * INotifyDataStoreService alongside these queries.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using CyroRex.mPOS.Core.Models;

    public interface IUserManager : INotifyDataStoreService
    {
        Task<IReadOnlyList<UserProfile>> GetAllAsync(CancellationToken cancellationToken);

        Task<IReadOnlyList<UserProfile>> GetAllActiveAsync(CancellationToken cancellationToken);
    }
}
