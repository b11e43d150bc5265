/*
 * Wraps a CalveTec FtDocInfoResult summary and rejects null when constructed, so ReceiptSummary is
 * never null.
 */
using System;
using CalveTec;

namespace CyroRex.CalveTecAdapter.Models
{
    public class ReceiptRegistrationResult
    {
        public ReceiptRegistrationResult(FtDocInfoResult receiptSummary)
        {
            ReceiptSummary = receiptSummary ?? throw new ArgumentNullException(nameof(receiptSummary));
        }

        public FtDocInfoResult ReceiptSummary { get; }
    }
}
