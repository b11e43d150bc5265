using System;
using System.Collections.Generic;
using CalveTec;

namespace CyroRex.CalveTecAdapter.Models
{
    /// <summary>
    /// Cash put into the drawer (a positive amount) or taken out of it (a negative one).
    /// </summary>
    public sealed class CashTransferReceipt : FiscalReceiptBase
    {
        public CashTransferReceipt(Guid externalId, Price amount, IEnumerable<Payment> payments)
            : base(externalId, amount < 0 ? TransactionType.MoneyOut : TransactionType.MoneyIn, payments)
        {
            Amount = amount;
        }

        public Price Amount { get; }

        public override Price GetTotalNettoAmount() => Amount;
    }
}
