/*
 * Extends Prism's Confirmation with the ticket item and customer card id that the confirmation
 * concerns.
 */
using Prism.Interactivity.InteractionRequest;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Models
{
    public class CreditTicketItemConfirmation : Confirmation
    {
        public ViewModels.ITicketItemViewModel TicketItem { get; set; }

        public string CustomerCardId { get; set; }
    }
}
