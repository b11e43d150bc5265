/*
 * Asynchronous, cancellable operations on order endpoints. Single endpoints are named by a string
 * for get and delete, while create and update take the whole endpoint.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using CyroRex.mPOS.Core.Models;
    using CyroRex.mPOS.Core.Models.Queries;

    public interface IOrderEndpointManager
    {
        Task<OrderEndpoint> CreateAsync(OrderEndpoint orderEndpoint, CancellationToken cancellationToken);

        /// <summary>
        /// Delete returns an OrderEndpoint rather than a success flag.
        /// </summary>
        Task<OrderEndpoint> DeleteAsync(string orderEndpointName, CancellationToken cancellationToken);

        Task<OrderEndpoint> GetAsync(string orderEndpointName, CancellationToken cancellationToken);

        /// <summary>
        /// Filters with an OrderEndpointQuery and returns a read-only list.
        /// </summary>
        Task<IReadOnlyList<OrderEndpoint>> GetAllAsync(OrderEndpointQuery query, CancellationToken cancellationToken);

        Task<OrderEndpoint> UpdateOrCreateAsync(OrderEndpoint orderEndpoint, CancellationToken cancellationToken);
    }
}
