/*
 * A registration result that also carries a VatSummary built from the VAT info reply.
 */
using System;
using CalveTec;

namespace CyroRex.CalveTecAdapter.Models
{
    public sealed class SaleReceiptRegistrationResult : ReceiptRegistrationResult
    {
        public SaleReceiptRegistrationResult(FtDocInfoResult receiptSummary, FtVatInfoResult vatInfo)
            : base(receiptSummary)
        {
            // A null vatInfo throws before VatSummary is built, so the property is never null.
            VatSummary = new VatSummary(vatInfo ?? throw new ArgumentNullException(nameof(vatInfo)));
        }

        public VatSummary VatSummary { get; }
    }
}
