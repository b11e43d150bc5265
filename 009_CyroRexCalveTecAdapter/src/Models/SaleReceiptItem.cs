using System;
using CalveTec;

namespace CyroRex.CalveTecAdapter.Models
{
    /// <summary>
    /// One line of a sale receipt; the product's numbers, the texts around it and its discount are optional.
    /// </summary>
    public sealed class SaleReceiptItem
    {
        public SaleReceiptItem(FtItemType type, ReceiptItemName name, Quantity quantity, UnitPrice unitPriceWithVat, VatIndex vatIndex)
        {
            Type = type;
            Name = name ?? throw new ArgumentNullException(nameof(name));
            Quantity = quantity;
            UnitPriceWithVat = unitPriceWithVat;
            VatIndex = vatIndex;
        }

        public FtItemType Type { get; }

        public ReceiptItemName Name { get; }

        public Quantity Quantity { get; }

        public UnitPrice UnitPriceWithVat { get; }

        public VatIndex VatIndex { get; }

        public bool IsDiscountAllowed { get; set; } = true;

        public ProductId ExternalId { get; set; }

        public ProductBarcode ExternalBarcode { get; set; }

        public ProductSerialNumber ExternalSerialNumber { get; set; }

        public ProductMeasurementUnit MeasurementUnit { get; set; }

        /// <summary>
        /// The receipt a returned or corrected item refers to.
        /// </summary>
        public ReferenceReceiptId ReferenceReceiptId { get; set; }

        public FtItemSpecialRegulation SpecialRegulation { get; set; }

        public Discount Discount { get; set; }

        public ReceiptText TextBefore { get; set; }

        public ReceiptText TextAfter { get; set; }

        /// <summary>
        /// Unit price times quantity, rounded to cents, before the item's discount.
        /// </summary>
        public Price GetTotalBruttoPriceWithVat() => UnitPriceWithVat * Quantity;
    }
}
