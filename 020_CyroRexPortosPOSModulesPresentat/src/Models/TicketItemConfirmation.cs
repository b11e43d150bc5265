/*
 * Prism confirmation carrying a ticket item view model and a hint naming which aspect, quantity,
 * price, discount or comment, the request is about.
 */
using CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels;

using Prism.Interactivity.InteractionRequest;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Models
{
	public class TicketItemConfirmation : Confirmation
	{
		public enum TicketItemActionHint
		{
			Quantity,
			Price,
			Discount,
			Comment
		}

		public ITicketItemViewModel TicketItem { get; set; }

		public TicketItemActionHint Hint { get; set; }
	}
}
