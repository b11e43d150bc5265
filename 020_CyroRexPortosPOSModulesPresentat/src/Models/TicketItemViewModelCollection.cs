/*
 * Ticket item form of the observable domain-object view model collection that makes Attach and
 * Detach callable from outside; it can be built empty and attached later, or attached through the
 * constructor.
 */
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Infrastructure.Collections;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels;

using System;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Models
{
	public class TicketItemViewModelCollection : ObservableDomainObjectViewModelCollection<ITicketItemViewModel, TicketItem>
	{
		public TicketItemViewModelCollection()
		{ 
		}

		public TicketItemViewModelCollection(TicketItems ticketItems, Func<TicketItem, ITicketItemViewModel> viewModelFactory)
			: base(ticketItems, viewModelFactory)
		{ }

		public void Attach(TicketItems source, Func<TicketItem, ITicketItemViewModel> viewModelFactory)
		{
			base.Attach(source, viewModelFactory);
		}

		/// <summary>
		/// new hides the base Detach, so calls made through this type reach this public wrapper.
		/// </summary>
		public new void Detach()
		{
			base.Detach();
		}
	}
}
