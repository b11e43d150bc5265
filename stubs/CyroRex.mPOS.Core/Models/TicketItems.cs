// Stand-in for the product's CyroRex.mPOS.Core.Models.TicketItems and TicketPayments: the observable lists of a ticket's lines and payments.
using System.Collections.Generic;
using System.Linq;

namespace CyroRex.mPOS.Core.Models
{
    public class TicketItems : DomainObjectList<TicketItem>
    {
        public TicketItems()
        {
        }

        public TicketItems(IEnumerable<TicketItem> items)
            : base(items ?? Enumerable.Empty<TicketItem>())
        {
        }
    }

    public class TicketPayments : DomainObjectList<TicketPayment>
    {
        public TicketPayments()
        {
        }

        public TicketPayments(IEnumerable<TicketPayment> payments)
            : base(payments ?? Enumerable.Empty<TicketPayment>())
        {
        }
    }
}
