/*
 * Event arguments carrying the ticket item view model passed to the constructor; the property is
 * read-only outside the class.
 */
using CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels;

using System;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Models
{
	public sealed class SelectedTicketItemChangedEventArgs : EventArgs
	{
		public SelectedTicketItemChangedEventArgs(ITicketItemViewModel ticketItem)
		{
			TicketItem = ticketItem;
		}

		public ITicketItemViewModel TicketItem { get; private set; }
	}
}
