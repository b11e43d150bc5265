/*
 * Adapts the ticket manager to the single-ticket update service interface. Update passes the
 * ticket and token to UpdateOrCreateAsync and returns that task without awaiting it, so its result
 * and faults reach the caller unchanged.
 */
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Infrastructure.Services;
using System.Threading;
using System.Threading.Tasks;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Services
{
    internal sealed class TicketUpdateServiceWrapper : ITicketUpdateService
    {
        private readonly ITicketManager ticketService;

        public TicketUpdateServiceWrapper(ITicketManager ticketService)
        {
            this.ticketService = ticketService;
        }

        public Task<Ticket> Update(Ticket ticket, CancellationToken token)
        {
            var result = ticketService.UpdateOrCreateAsync(ticket, token);
            return result;
        }
    }
}
