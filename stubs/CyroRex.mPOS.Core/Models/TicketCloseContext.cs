// Stand-in for the product's CyroRex.mPOS.Core.Models close and print contexts: what a ticket is closed or printed with.
using CyroRex.mPOS.Core.Models.Primitives;

namespace CyroRex.mPOS.Core.Models
{
    public class TicketCloseContext
    {
        /// <summary>The employee the ticket is closed for; null keeps the ticket's own.</summary>
        public UserInfo Employee { get; set; }

        public TicketCloseContextFiscal Fiscal { get; set; } = new TicketCloseContextFiscal();
    }

    public class TicketCloseContextFiscal
    {
        /// <summary>The fiscal printer that prints the receipt.</summary>
        public string Name { get; set; }

        public TicketCloseContextFiscalTicket Ticket { get; set; }
    }

    public class TicketCloseContextFiscalTicket
    {
        public TicketCloseContextFiscalTicket(PrintTicketFormOptions formOptions)
        {
            FormOptions = formOptions ?? new PrintTicketFormOptions();
        }

        public PrintTicketFormOptions FormOptions { get; }
    }

    public class PrintTicketFormOptions
    {
        public ReceiptText FooterText { get; set; }
    }

    public class PrintPreliminaryTicketContext
    {
        public string OrderEndpointName { get; set; }
    }
}
