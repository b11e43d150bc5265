/*
 * Reads stock as a QueryResult, either filtered by a StockQuery or through the overload that takes
 * no query.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using System.Threading;
    using System.Threading.Tasks;
    using CyroRex.Data.Querying;
    using CyroRex.mPOS.Core.Models;
    using CyroRex.mPOS.Core.Models.Queries;

    public interface IStockManager
    {
        Task<QueryResult<Stock>> GetAllAsync(StockQuery query, CancellationToken cancellationToken);

        Task<QueryResult<Stock>> GetAllAsync(CancellationToken cancellationToken);
    }
}
