/*
 * Composes a new local ticket asynchronously from a ticket name and a purchase type.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using System.Threading;
    using System.Threading.Tasks;
    using CyroRex.mPOS.Core.Models;

    public interface ITicketFactory
    {
        Task<Ticket> ComposeLocalTicketAsync(string ticketName, PurchaseType purchaseType, CancellationToken cancellationToken);
    }
}
