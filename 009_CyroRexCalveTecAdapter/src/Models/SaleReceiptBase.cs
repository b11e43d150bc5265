using System;
using System.Collections.Generic;
using CalveTec;

namespace CyroRex.CalveTecAdapter.Models
{
    /// <summary>
    /// A fiscal receipt that may name its customer, the paragon it replaces and an e-mail to send it to.
    /// </summary>
    public abstract class SaleReceiptBase : FiscalReceiptBase
    {
        protected SaleReceiptBase(Guid externalId, TransactionType type, IEnumerable<Payment> payments)
            : base(externalId, type, payments)
        {
        }

        public Customer Customer { get; set; }

        public Paragon Paragon { get; set; }

        public EmailAddress Email { get; set; }
    }
}
