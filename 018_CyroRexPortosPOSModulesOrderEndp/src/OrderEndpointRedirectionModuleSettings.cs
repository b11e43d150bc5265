namespace CyroRex.Portos.POS.Modules.OrderEndpointRedirectionModule
{
	using System.Linq;
	using Infrastructure.Models;
	using Models;

	/// <summary>
	/// Exposes the configured redirections from the base module settings, read from the collection
	/// named Redirections.
	/// </summary>
	internal sealed class OrderEndpointRedirectionModuleSettings : PosModuleSettings
	{
		public OrderEndpointRedirectionModuleSettings(PosModuleSettings baseSettings)
			: base(baseSettings)
		{
		}

		/// <summary>
		/// Builds a new list from the stored DTOs on every access.
		/// </summary>
		public OrderEndpointRedirections Redirections =>
			new(GetCollection<OrderEndpointRedirectionDto>(nameof(Redirections))
					.Select(i => i.ToModel()));
	}
}
