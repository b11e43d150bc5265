/*
 * Typed wrapper over Prism navigation parameters for the close-ticket view. Each property reads or
 * writes one fixed string key, so sender and receiver share the same keys without repeating them,
 * and the second constructor wraps parameters that were received.
 */
namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels {
	using Infrastructure.Extensions;
	using mPOS.Core.Models;
	using Prism.Regions;
	using CyroRex.Portos.POS.Common.Interactions;

	public sealed class CloseTicketNavigationParameters : NavigationParametersEx {
		public CloseTicketNavigationParameters() { }

		public CloseTicketNavigationParameters(NavigationParameters parameters)
			: base(parameters) {
		}

		public string TicketId {
			get => this.GetAsOrDefault<string>("ticketId");
			set => Add("ticketId", value);
		}

		public bool? AutomaticSaleMode {
			get => this.GetAsOrDefault<bool>("automaticSaleMode");
			set => Add("automaticSaleMode", value);
		}

		public TicketCloseContext TicketCloseContext {
			get => this.GetAsOrDefault<TicketCloseContext>("ticketCloseContext");
			set => Add("ticketCloseContext", value);
		}
	}
}
