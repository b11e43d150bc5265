namespace CyroRex.Portos.POS.Modules.OrderEndpointRedirectionModule
{
	using System;
	using Infrastructure.Models;
	using Unity;
	using Unity.Resolution;
	using Prism.Modularity;

	/// <summary>
	/// Order Endpoint Redirection Module.
	/// </summary>
	[Module(ModuleName = "OrderEndpointRedirection")]
	[ModuleDependency("BusinessLogicModule")]
	public sealed class OrderEndpointRedirectionModule : PosModule
	{
		readonly IUnityContainer container;

		/// <summary>
		/// Initializes a new instance of the <see cref="OrderEndpointRedirectionModule" /> class.
		/// </summary>
		/// <param name="container">The container.</param>
		/// <exception cref="ArgumentNullException"><paramref name="container" /> is <see langword="null"/>.</exception>
		public OrderEndpointRedirectionModule(IUnityContainer container)
		{
			this.container =
				container ?? throw new ArgumentNullException(nameof(container));
		}

		/// <summary>
		/// Finalizes initialization of the module.
		/// This method is called after the module is loaded and initialized.
		/// </summary>
		public override void Initialize()
		{
			var settings = GetSettingsAs(s => new OrderEndpointRedirectionModuleSettings(s));
			// With the module switched off, the service is never created, so product selection
			// leaves station lists unchanged.
			if (settings.IsActive == false)
			{
				return;
			}
			// The resolved service is discarded on purpose; its constructor subscribes to the
			// selection event, and that subscription is what keeps the redirection running. The
			// override name must match the service constructor's "settings" parameter.
			_ = container.Resolve<Services.PluOrderEndpointRedirectionService>(
				new ParameterOverride(nameof(settings), settings));
		}
	}
}
