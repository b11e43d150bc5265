/*
 * Represents a non-fiscal receipt: its transaction type is fixed to the non-fiscal document type,
 * and it carries receipt text that may not be null.
 */
using System;
using CalveTec;

namespace CyroRex.CalveTecAdapter.Models
{
    public sealed class NonfiscalReceipt : ReceiptBase
    {
        public NonfiscalReceipt(Guid externalId, ReceiptText text) : base(externalId, TransactionType.NonFiscalDocument)
        {
            Text = text ?? throw new ArgumentNullException(nameof(text));
        }

        public ReceiptText Text { get; }
    }
}
