/*
 * Reads roles. GetAllAsync returns the matches of a RoleQuery in a QueryResult, and GetAsync finds
 * one role by its name.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using System.Threading;
    using System.Threading.Tasks;
    using CyroRex.Data.Querying;
    using CyroRex.mPOS.Core.Models;
    using CyroRex.mPOS.Core.Models.Queries;

    public interface IRoleManager
    {
        Task<QueryResult<Role>> GetAllAsync(RoleQuery query, CancellationToken token);

        Task<Role> GetAsync(string roleName, CancellationToken token);
    }
}
