namespace CyroRex.Portos.POS.Modules.OrderEndpointRedirectionModule.Services
{
	using System;
	using Infrastructure.Events;
	using mPOS.Core.Models;
	using Models;
	using Prism.Events;

	/// <summary>
	/// Subscribes to PLU selection events when it is constructed. It rewrites each selected PLU's
	/// order endpoint names through the redirections taken from settings.
	/// </summary>
	internal sealed class PluOrderEndpointRedirectionService
	{
		private readonly OrderEndpointRedirections redirections;
		private readonly IEventAggregator eventAggregator;

		public PluOrderEndpointRedirectionService(
			OrderEndpointRedirectionModuleSettings settings,
			IEventAggregator eventAggregator)
		{
			if (settings == null)
			{
				throw new ArgumentNullException(nameof(settings));
			}
			// Read once here, because the property builds a new list on each access.
			this.redirections = settings.Redirections;
			this.eventAggregator =
				eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
			// The handler runs synchronously on the publishing thread. The true argument keeps a
			// strong reference, so the subscription stays alive even when no other code holds this
			// service.
			this.eventAggregator.GetEvent<PluSelectedEvent>()
				.Subscribe(OnPluSelected, ThreadOption.PublisherThread, true);
		}

		private void OnPluSelected(PluSelectedEventArgs args)
		{
			// We decided not to handle modifiers nor item, it does not seem that this is needed.
			RedirectOrderEndpoints(args.Plu);
		}

		private void RedirectOrderEndpoints(Plu plu)
		{
			if (plu == null)
			{
				throw new ArgumentNullException(nameof(plu));
			}
			// Replaces the names on the PLU object carried by the event.
			plu.OrderEndpointNames = redirections.Map(plu.OrderEndpointNames);
		}
	}
}
