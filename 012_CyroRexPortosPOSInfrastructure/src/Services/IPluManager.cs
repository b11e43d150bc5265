namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using System.Threading;
    using System.Threading.Tasks;
    using CyroRex.Data.Querying;
    using CyroRex.mPOS.Core.Models;
    using CyroRex.mPOS.Core.Models.Queries;

    /// <summary>
    /// Reads PLUs. GetAllAsync wraps the matches of a PluQuery in a QueryResult, and GetAsync finds
    /// one PLU by either a PluId or a string id.
    /// </summary>
    public interface IPluManager
    {
        Task<QueryResult<Plu>> GetAllAsync(PluQuery query, CancellationToken cancellationToken);

        Task<Plu> GetAsync(PluId id, CancellationToken token);

        Task<Plu> GetAsync(string id, CancellationToken cancellationToken);
    }
}
