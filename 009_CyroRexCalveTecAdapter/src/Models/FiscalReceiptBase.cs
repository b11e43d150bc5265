using System;
using System.Collections.Generic;
using System.Linq;
using CalveTec;

namespace CyroRex.CalveTecAdapter.Models
{
    /// <summary>
    /// A receipt registered in eKasa: its correlation numbers, header and footer, total and payments.
    /// </summary>
    public abstract class FiscalReceiptBase : ReceiptBase
    {
        protected FiscalReceiptBase(Guid externalId, TransactionType type, IEnumerable<Payment> payments)
            : base(externalId, type)
        {
            Payments = (payments ?? throw new ArgumentNullException(nameof(payments))).ToList().AsReadOnly();
        }

        public ReceiptExternalNumber ExternalNumber { get; set; }

        public int? BranchNumber { get; set; }

        public int? CashRegisterNumber { get; set; }

        public int? CashierNumber { get; set; }

        public ReceiptText HeaderText { get; set; }

        public ReceiptText FooterText { get; set; }

        public IReadOnlyList<Payment> Payments { get; }

        /// <summary>
        /// The amount the receipt is closed with, after all discounts.
        /// </summary>
        public abstract Price GetTotalNettoAmount();

        /// <summary>
        /// Refunds count against the payments, so their sum must equal the total.
        /// </summary>
        internal void ThrowOnPaymentsAmountMismatch()
        {
            decimal paid = Payments.Sum(p => p.Type == FPayType.Refund ? -p.Amount.Amount : p.Amount.Amount);
            decimal total = GetTotalNettoAmount();

            if (paid != total)
                throw new InvalidOperationException($"Payments amount {paid} doesn't match the receipt total {total}.");
        }
    }
}
