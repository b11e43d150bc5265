/*
 * Records payment of an invoice under TransactionType.Invoice, with an amount fixed at
 * construction and an optional reference.
 */
using System;
using System.Collections.Generic;
using CalveTec;

namespace CyroRex.CalveTecAdapter.Models
{
    /// <summary>
    /// Payment of an invoice issued elsewhere.
    /// </summary>
    public sealed class InvoiceReceipt : SaleReceiptBase
    {
        public InvoiceReceipt(Guid externalId, Price amount, IEnumerable<Payment> payments)
            : base(externalId, TransactionType.Invoice, payments)
        {
            Amount = amount;
        }

        public Price Amount { get; }

        public InvoiceReference Reference { get; set; }

        /// <summary>
        /// With no items or discounts, the payments, refunds subtracted, must sum exactly to Amount
        /// for ThrowOnPaymentsAmountMismatch to pass.
        /// </summary>
        public override Price GetTotalNettoAmount() => Amount;
    }
}
