/*
 * Extension methods that navigate a Prism region to the view registered as "CloseTicketView",
 * passing typed close-ticket parameters.
 */
namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels {
	using System;
	using Prism.Regions;

	public static class IRegionNavigationServiceExtensions {
		/// <summary>
		/// Used by the overload without a callback, for callers that ignore the navigation result.
		/// </summary>
		private static readonly Action<NavigationResult> noOpCallback = result => { /* Do nothing */};

		public static void NavigateToCloseTicket(this IRegionNavigationService self, CloseTicketNavigationParameters parameters) {
			self.NavigateToCloseTicket(noOpCallback, parameters);
		}

		public static void NavigateToCloseTicket(this IRegionNavigationService self, Action<NavigationResult> navigationCallback, CloseTicketNavigationParameters parameters) {
			self.RequestNavigate("CloseTicketView", navigationCallback, parameters);
		}
	}
}
