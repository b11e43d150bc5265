using System;
using System.Collections.Generic;
using System.Linq;
using CalveTec;

namespace CyroRex.CalveTecAdapter.Models
{
    public sealed class SaleReceipt : SaleReceiptBase
    {
        public SaleReceipt(Guid externalId, IEnumerable<SaleReceiptItem> items, IEnumerable<Payment> payments)
            : base(externalId, TransactionType.SalesDocument, payments)
        {
            Items = (items ?? throw new ArgumentNullException(nameof(items))).ToList().AsReadOnly();
        }

        public IReadOnlyList<SaleReceiptItem> Items { get; }

        public bool IsEmpty => !Items.Any(i => i != null);

        /// <summary>
        /// Discount on the whole receipt, on top of the items' own discounts.
        /// </summary>
        public Discount Discount { get; set; }

        /// <summary>
        /// Sum of the items' prices less their own discounts: the amount before the receipt's discount.
        /// </summary>
        public Price GetTotalBruttoPriceWithVat() =>
            Items.Where(i => i != null).Sum(i => (decimal)i.GetTotalBruttoPriceWithVat() - (i.Discount?.Amount.Amount ?? 0m));

        /// <summary>
        /// The items' discounts and the receipt's discount together.
        /// </summary>
        public Price GetTotalDiscountAmount() =>
            Items.Where(i => i?.Discount != null).Sum(i => (decimal)i.Discount.Amount) + (Discount?.Amount.Amount ?? 0m);

        public override Price GetTotalNettoAmount() => (decimal)GetTotalBruttoPriceWithVat() - (Discount?.Amount.Amount ?? 0m);
    }
}
