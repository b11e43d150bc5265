/*
 * Declares how a ticket line model becomes the line view model that the screens edit.
 */
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Factories
{
    public interface ITicketItemViewModelFactory
    {
        ITicketItemViewModel Create(TicketItem ticketItem);
    }
}
