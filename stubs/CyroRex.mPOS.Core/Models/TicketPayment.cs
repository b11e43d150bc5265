// Stand-in for the product's CyroRex.mPOS.Core.Models.TicketPayment: one payment of a ticket, by a payment type, as a value.
using System;
using CyroRex.Math;
using Newtonsoft.Json;

namespace CyroRex.mPOS.Core.Models
{
    public struct TicketPayment : IEquatable<TicketPayment>
    {
        [JsonConstructor]
        public TicketPayment(TicketPaymentTypeInfo paymentType, MoneyInfo amount)
        {
            PaymentType = paymentType ?? throw new ArgumentNullException(nameof(paymentType));
            Amount = amount;
        }

        public TicketPaymentTypeInfo PaymentType { get; }

        public MoneyInfo Amount { get; }

        public static TicketPayment Create(PaymentType paymentType, MoneyInfo amount)
        {
            return new TicketPayment(TicketPaymentTypeInfo.Create(paymentType), amount);
        }

        public static TicketPayment Create(PaymentType paymentType, Money amount)
        {
            return Create(paymentType, MoneyInfo.Create(amount));
        }

        public bool Equals(TicketPayment other) => Equals(PaymentType, other.PaymentType) && Amount == other.Amount;

        public override bool Equals(object obj) => obj is TicketPayment other && Equals(other);

        public override int GetHashCode() => Amount.GetHashCode();

        public static bool operator ==(TicketPayment a, TicketPayment b) => a.Equals(b);

        public static bool operator !=(TicketPayment a, TicketPayment b) => !a.Equals(b);
    }

    /// <summary>What a payment keeps of its payment type.</summary>
    public class TicketPaymentTypeInfo : IEquatable<TicketPaymentTypeInfo>
    {
        public byte? Number { get; set; }

        public string Description { get; set; }

        public PaymentTypeCategory Category { get; set; }

        public static TicketPaymentTypeInfo Create(PaymentType paymentType)
        {
            if (paymentType == null)
                throw new ArgumentNullException(nameof(paymentType));

            return new TicketPaymentTypeInfo
            {
                Number = paymentType.Number,
                Description = paymentType.Description,
                Category = paymentType.Category,
            };
        }

        public bool Equals(TicketPaymentTypeInfo other) => other != null && Number == other.Number && Description == other.Description && Category == other.Category;

        public override bool Equals(object obj) => Equals(obj as TicketPaymentTypeInfo);

        public override int GetHashCode() => Number.GetHashCode();
    }
}
