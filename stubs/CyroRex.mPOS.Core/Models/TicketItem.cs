// Stand-in for the product's CyroRex.mPOS.Core.Models.TicketItem: one line of a ticket, with its prices after discount.
using System;
using System.ComponentModel;
using CyroRex.Data;
using CyroRex.Data.DomainModel;
using CyroRex.Math;
using CyroRex.mPOS.Core.Internal;
using Newtonsoft.Json;

namespace CyroRex.mPOS.Core.Models
{
    public class TicketItem : DomainObject, IDeepCloneable<TicketItem>, IEditableObject
    {
        private TicketItemPlu plu;
        private Quantity quantity;
        private Money unitPriceBrutto;
        private decimal discountRate;
        private string comment;
        private TicketItem editBackup;

        public TicketItem()
        {
        }

        public TicketItem(TicketItemPlu plu)
        {
            this.plu = plu ?? throw new ArgumentNullException(nameof(plu));
        }

        /// <summary>The server's number of the line; null until the ticket is saved.</summary>
        public uint? Id { get; set; }

        public TicketItemPlu Plu
        {
            get => plu;
            set => SetValue(ref plu, value, nameof(Plu));
        }

        public Quantity Quantity
        {
            get => quantity;
            set => SetPriceValue(ref quantity, value, nameof(Quantity));
        }

        /// <summary>The price of one unit, VAT included, before any discount.</summary>
        public Money UnitPriceBrutto
        {
            get => unitPriceBrutto;
            set => SetPriceValue(ref unitPriceBrutto, value, nameof(UnitPriceBrutto));
        }

        /// <summary>The item's own discount in percent (0 to 100).</summary>
        public decimal DiscountRate
        {
            get => discountRate;
            set
            {
                if (SetPriceValue(ref discountRate, value, nameof(DiscountRate)))
                    RaisePropertyChanged(nameof(HasDiscount));
            }
        }

        public string Comment
        {
            get => comment;
            set
            {
                if (SetValue(ref comment, value, nameof(Comment)))
                    RaisePropertyChanged(nameof(HasComment));
            }
        }

        [JsonIgnore]
        public bool HasComment => !string.IsNullOrEmpty(Comment);

        [JsonIgnore]
        public bool HasDiscount => DiscountRate != decimal.Zero;

        /// <summary>What kind of income the line is, as the server records it.</summary>
        public TicketItemIncomeType IncomeType { get; set; }

        /// <summary>A line needs a product, a unit and a price.</summary>
        [JsonIgnore]
        public bool IsValid => Plu != null && !string.IsNullOrEmpty(Quantity.Unit) && UnitPriceBrutto.CurrencyLabel != null;

        [JsonIgnore]
        public Money UnitPriceNetto => Round(UnitPriceBrutto * (decimal.One - DiscountRate / 100m));

        [JsonIgnore]
        public Money TotalPriceBrutto => Round(UnitPriceBrutto * Quantity.Amount);

        /// <summary>The line's total after its own discount.</summary>
        [JsonIgnore]
        public Money TotalPriceNetto => GetTotalPriceNetto(decimal.Zero);

        [JsonIgnore]
        public Money DiscountAmount => TotalPriceBrutto - TotalPriceNetto;

        /// <summary>
        /// The discount that applies to the line on a ticket with the given rate: the item's own
        /// rate when it has one; else the ticket's, when the product allows a discount. (The
        /// callers don't say how the two combine; the item's own rate taking precedence is the
        /// plainest reading of a discount set on the line.)
        /// </summary>
        public decimal GetDiscountRate(decimal ticketDiscountRate)
        {
            if (HasDiscount)
                return DiscountRate;
            return Plu?.IsDiscountAllowed == true ? ticketDiscountRate : decimal.Zero;
        }

        /// <summary>The line's total, rounded to cents, after the discount that applies on a ticket with the given rate.</summary>
        public Money GetTotalPriceNetto(decimal ticketDiscountRate)
        {
            return Round(UnitPriceBrutto * Quantity.Amount * (decimal.One - GetDiscountRate(ticketDiscountRate) / 100m));
        }

        public void IncreaseQuantity(decimal amount)
        {
            Quantity = new Quantity(Quantity.Amount + amount, Quantity.Unit);
        }

        public void DecreaseQuantity(decimal amount)
        {
            Quantity = new Quantity(Quantity.Amount - amount, Quantity.Unit);
        }

        /// <summary>
        /// Takes the quantity off this line into a new line of the same product, price, discount and
        /// comment; the new line has no Id yet.
        /// </summary>
        public TicketItem Split(Quantity quantity)
        {
            var part = DeepClone();
            part.Id = null;
            part.Quantity = quantity;
            Quantity -= quantity;
            return part;
        }

        public void BeginEdit()
        {
            editBackup = DeepClone();
        }

        public void CancelEdit()
        {
            if (editBackup == null)
                return;
            Id = editBackup.Id;
            Plu = editBackup.Plu;
            Quantity = editBackup.Quantity;
            UnitPriceBrutto = editBackup.UnitPriceBrutto;
            DiscountRate = editBackup.DiscountRate;
            Comment = editBackup.Comment;
            editBackup = null;
        }

        public void EndEdit()
        {
            editBackup = null;
        }

        public TicketItem DeepClone() => JsonCopy.To<TicketItem>(this);

        object IDeepCloneable.DeepClone() => DeepClone();

        private bool SetPriceValue<T>(ref T field, T value, string propertyName)
        {
            if (!SetValue(ref field, value, propertyName))
                return false;
            RaisePropertyChanged(nameof(UnitPriceNetto));
            RaisePropertyChanged(nameof(TotalPriceBrutto));
            RaisePropertyChanged(nameof(TotalPriceNetto));
            RaisePropertyChanged(nameof(DiscountAmount));
            return true;
        }

        private static Money Round(Money amount) => amount.Round(2);
    }
}
