using CalveTec;

namespace CyroRex.CalveTecAdapter.Models
{
    /// <summary>
    /// A payment of a fiscal receipt by one of the register's payment means (1 to 5).
    /// </summary>
    public sealed class Payment
    {
        public Payment(PaymentIndex index, Price amount, FPayType type = FPayType.Payment)
        {
            Index = index;
            Amount = amount;
            Type = type;
        }

        public PaymentIndex Index { get; }

        public Price Amount { get; }

        public FPayType Type { get; }

        public PaymentReference Reference { get; set; }

        public PaymentCardReference CardReference { get; set; }
    }
}
