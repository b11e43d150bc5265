// Stand-in for the maker's CyroRex.Math.MoneyInfo: an amount as it was paid, in its own currency, and its value in the domestic currency.
using System;
using System.Runtime.Serialization;

namespace CyroRex.Math
{
    [DataContract]
    public struct MoneyInfo : IEquatable<MoneyInfo>
    {
        /// <summary>
        /// An amount paid in the domestic currency. The parts pay in the ticket's currency only
        /// and know no exchange rate, so the domestic value is the amount itself.
        /// </summary>
        public MoneyInfo(decimal amount, string currencyLabel)
        {
            Amount = amount;
            CurrencyLabel = currencyLabel;
        }

        public MoneyInfo(Money money)
            : this(money.Amount, money.CurrencyLabel)
        {
        }

        [DataMember]
        public decimal Amount { get; private set; }

        [DataMember]
        public string CurrencyLabel { get; private set; }

        public static MoneyInfo Create(Money money) => new MoneyInfo(money);

        public Money ToMoney() => new Money(Amount, CurrencyLabel);

        public Money ToDomesticMoney() => ToMoney();

        public static bool operator ==(MoneyInfo a, MoneyInfo b) => a.Equals(b);

        public static bool operator !=(MoneyInfo a, MoneyInfo b) => !a.Equals(b);

        public bool Equals(MoneyInfo other) => ToMoney().Equals(other.ToMoney());

        public override bool Equals(object obj) => obj is MoneyInfo other && Equals(other);

        public override int GetHashCode() => ToMoney().GetHashCode();

        public override string ToString() => ToMoney().ToString();
    }
}
