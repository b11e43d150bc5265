namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Constants
{
    /// <summary>
    /// Names the views are registered for navigation under, and the view models are exported
    /// under.
    /// </summary>
    internal static class Names
    {
        public const string SaleView = "SaleView";
        public const string SplitView = "SplitView";
        public const string TicketsView = "TicketsView";
        public const string CloseTicketView = "CloseTicketView";

        public const string SaleViewModel = "SaleViewModel";
        public const string SplitViewModel = "SplitViewModel";
    }

    /// <summary>
    /// Navigation parameter names.
    /// </summary>
    internal static class Parameters
    {
        public const string TicketId = "ticketId";
        public const string NavigateTo = "navigateTo";
    }
}
