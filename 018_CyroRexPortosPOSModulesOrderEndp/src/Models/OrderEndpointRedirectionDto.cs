/*
 * Holds one origin-to-destination endpoint name pair as settable properties, so it can be filled
 * from a settings collection, and converts to and from the OrderEndpointRedirection model.
 */
namespace CyroRex.Portos.POS.Modules.OrderEndpointRedirectionModule.Models
{
	using System;

	internal sealed class OrderEndpointRedirectionDto
	{
		public string EndpointNameOrigin { get; set; }

		public string EndpointNameDestination { get; set; }

		public static OrderEndpointRedirectionDto Create(OrderEndpointRedirection redirection)
		{
			if (redirection == null)
			{
				throw new ArgumentNullException(nameof(redirection));
			}

			return new OrderEndpointRedirectionDto
			{
				EndpointNameOrigin = redirection.EndpointNameOrigin,
				EndpointNameDestination = redirection.EndpointNameDestination
			};
		}

		/// <summary>
		/// The origin is passed first and the destination second to the model's constructor.
		/// </summary>
		public OrderEndpointRedirection ToModel()
			=> new(EndpointNameOrigin, EndpointNameDestination);
	}
}
