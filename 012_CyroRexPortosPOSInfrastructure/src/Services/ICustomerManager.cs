/*
 * Async customer service: look up one customer by card id, query many, or create or update one,
 * each with a cancellation token.
 */
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Models.Queries;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CyroRex.Portos.POS.Infrastructure.Services
{
    public interface ICustomerManager
    {
        Task<Customer> GetAsync(string cardId, CancellationToken cancellationToken);
        Task<IReadOnlyList<Customer>> GetAllAsync(CustomerQuery query, CancellationToken cancellationToken);
        Task<Customer> CreateOrUpdateAsync(Customer customer, CancellationToken cancellationToken);
    }
}
