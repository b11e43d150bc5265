/*
 * Prism interaction confirmation that carries a source ticket and a destination ticket next to the
 * confirmation result.
 */
using Prism.Interactivity.InteractionRequest;

using CyroRex.mPOS.Core.Models;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Models.Confirmations
{
	public class SelectDestinationTicketConfirmation : Confirmation
	{
		public Ticket SourceTicket { get; set; }

		public Ticket DestinationTicket { get; set; }
	}
}
