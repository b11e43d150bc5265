/*
 * Event arguments carrying a nullable ticket close status, set once at construction.
 */
using System;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Models
{
	public sealed class TicketCloseStatusChangedEventArgs : EventArgs
	{
		public TicketCloseStatusChangedEventArgs(TicketCloseStatus? status)
		{
			Status = status;
		}

		public TicketCloseStatus? Status { get; private set; }
	}
}
