/*
 * Prism confirmations carrying ticket view models: one with a source ticket, a ticket item and a
 * destination ticket, and two that each hold a single ticket.
 */
using CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels;

using Prism.Interactivity.InteractionRequest;


namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Models
{
	class MoveTicketItemConfirmation : Confirmation
	{
		public ITicketViewModel SourceTicket { get; set; }

		public ITicketItemViewModel TicketItem { get; set; }

		public ITicketViewModel DestinationTicket { get; set; }
	}

	class CustomerConfirmation : Confirmation
	{
		public ITicketViewModel Ticket { get; set; }
	}

	class TicketConfirmation : Confirmation
	{
		public ITicketViewModel Ticket { get; set; }
	}
}
