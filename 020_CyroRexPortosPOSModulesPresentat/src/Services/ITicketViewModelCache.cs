/*
 * Declares a store of ticket view models looked up by ticket id, with separate get, create and
 * get-or-create operations.
 */
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Services
{
    public interface ITicketViewModelCache
    {
        ITicketViewModel Get(string ticketId);

        ITicketViewModel Create(Ticket ticket);

        ITicketViewModel GetOrCreate(string ticketId, Ticket ticket);
    }
}
