/*
 * Abstract base for receipts that pairs a caller-supplied external identifier with a CalveTec
 * transaction type chosen by the derived class.
 */
using System;
using CalveTec;


namespace CyroRex.CalveTecAdapter.Models
{
    public abstract class ReceiptBase
    {
        protected ReceiptBase(Guid externalId, TransactionType type)
        {
            ExternalId = externalId;
            Type = type;
        }

        public Guid ExternalId { get; }
        
        internal TransactionType Type { get; }

    }
}
