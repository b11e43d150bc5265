/*
 * Event arguments carrying a nullable ticket order process status, set once at construction.
 */
using System;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Models
{
	public sealed class TicketOrderProcessStatusChangedEventArgs : EventArgs
	{
		public TicketOrderProcessStatusChangedEventArgs(TicketOrderProcessStatus? status)
		{
			Status = status;
		}

		public TicketOrderProcessStatus? Status { get; private set; }
	}
}
