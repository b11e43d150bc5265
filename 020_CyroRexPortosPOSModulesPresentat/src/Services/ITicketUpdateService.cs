using System.Threading;
using System.Threading.Tasks;
using CyroRex.mPOS.Core.Models;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Services
{
    /// <summary>
    /// Saves the ticket a view model hands over and answers with the saved one.
    /// </summary>
    public interface ITicketUpdateService
    {
        Task<Ticket?> Update(Ticket ticket, CancellationToken token);
    }
}
