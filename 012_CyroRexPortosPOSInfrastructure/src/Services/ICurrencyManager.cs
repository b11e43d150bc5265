/*
 * Async currency store: create, create or update, delete, query all, fetch by label, and get the
 * domestic currency, each with a cancellation token.
 */
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Models.Queries;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CyroRex.Portos.POS.Infrastructure.Services
{
    public interface ICurrencyManager
    {
        Task<Currency> CreateAsync(Currency currency, CancellationToken cancellationToken);
        Task<Currency> CreateOrUpdateAsync(Currency currency, CancellationToken cancellationToken);
        /// <summary>
        /// Deletion is keyed by label, like GetByLabelAsync, and returns a Currency instead of
        /// nothing.
        /// </summary>
        Task<Currency> DeleteAsync(string label, CancellationToken cancellationToken);
        Task<IReadOnlyList<Currency>> GetAllAsync(CurrencyQuery query, CancellationToken cancellationToken);
        Task<Currency> GetByLabelAsync(string label, CancellationToken cancellationToken);
        Task<Currency> GetDomesticAsync(CancellationToken cancellationToken);
    }
}
