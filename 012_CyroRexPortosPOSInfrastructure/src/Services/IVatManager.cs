/*
 * Gives all VAT entries asynchronously as a read-only list. No query or lookup by id is offered.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using CyroRex.mPOS.Core.Models;

    public interface IVatManager
    {
        Task<IReadOnlyList<Vat>> GetAllAsync(CancellationToken cancellationToken);
    }
}
