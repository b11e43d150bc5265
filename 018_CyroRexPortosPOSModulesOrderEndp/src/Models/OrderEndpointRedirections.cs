/*
 * Rewrites a collection of order endpoint names through a list of origin-to-destination
 * redirections. Map sends each name through MapOne, which looks up its matches with
 * FindByOriginEndpointName.
 */
namespace CyroRex.Portos.POS.Modules.OrderEndpointRedirectionModule.Models
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using mPOS.Core.Models;
	using CyroRex.Collections.Extensions;

	internal sealed class OrderEndpointRedirections : List<OrderEndpointRedirection>
	{
		public OrderEndpointRedirections()
		{
		}

		public OrderEndpointRedirections(IEnumerable<OrderEndpointRedirection> items) 
			: base(items)
		{
		}

		/// <summary>
		/// For example, input [A, B] with redirections A→C and A→B maps A to [C, B] and B to [B].
		/// Flattening gives [C, B, B], and Distinct leaves [C, B].
		/// </summary>
		public OrderEndpointNames Map(OrderEndpointNames orderEndpointNames)
		{
			if (orderEndpointNames == null)
			{
				throw new ArgumentNullException(nameof(orderEndpointNames));
			}
			// Empty input is returned as the same instance without building a new one.
			if (orderEndpointNames.IsNullOrEmpty())
			{
				return orderEndpointNames;
			}
			return new OrderEndpointNames(
				// ReSharper disable once PossibleMultipleEnumeration
				orderEndpointNames
					.Select(MapOne)
					.SelectMany(i => i)
					.Distinct()
					.ToArray());
		}

		private string[] MapOne(string originEndpointName)
		{
			var redirections = FindByOriginEndpointName(originEndpointName);
			// A name with no matching redirection passes through unchanged.
			if (redirections.IsNotNullOrEmpty() == false)
			{
				return new[] { originEndpointName };
			}
			return redirections
				// ReSharper disable once PossibleMultipleEnumeration
				.Select(i => i.EndpointNameDestination)
				.ToArray();
		}

		/// <summary>
		/// Uses exact string equality. Every match is returned, in list order.
		/// </summary>
		public OrderEndpointRedirection[] FindByOriginEndpointName(string originEndpointName)
			=> this.Where(i => i.EndpointNameOrigin == originEndpointName).ToArray();
	}
}
