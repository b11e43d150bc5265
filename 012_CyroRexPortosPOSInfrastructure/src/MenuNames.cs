/*
 * String keys that name menus and toolbars for the home, customer detail, ticket, sale,
 * close-ticket and split screens; each value equals the name of its constant.
 */
namespace CyroRex.Portos.POS.Infrastructure
{
    public static class MenuNames
    {
        public const string HomeMenu = "HomeMenu";
        public const string HomeToolbar = "HomeToolbar";
        public const string CustomerDetailToolbar = "CustomerDetailToolbar";
        public const string OpenedTicketsMenu = "OpenedTicketsMenu";
        public const string ClosedTicketsMenu = "ClosedTicketsMenu";
        public const string SaleMenu = "SaleMenu";
        public const string CloseTicketMenu = "CloseTicketMenu";
        public const string SplitToolbarMenu = "SplitToolbarMenu";
    }
}
