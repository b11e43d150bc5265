/*
 * View name keys for login, home, licence, open and closed tickets, sale, close ticket, split and
 * customer detail; each value equals the name of its constant.
 */
namespace CyroRex.Portos.POS.Infrastructure
{
    public static class ViewNames
    {
        public const string LoginView = "LoginView";
        public const string HomeView = "HomeView";
        public const string LicenceView = "LicenceView";
        public const string TicketsView = "TicketsView";
        public const string ClosedTicketsView = "ClosedTicketsView";
        public const string SaleView = "SaleView";
        public const string CloseTicketView = "CloseTicketView";
        public const string SplitView = "SplitView";
        public const string CustomerDetailView = "CustomerDetailView";
    }
}
