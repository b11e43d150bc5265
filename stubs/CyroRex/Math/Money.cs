// Stand-in for the maker's CyroRex.Math.Money: an amount of money in one currency, with the arithmetic, comparison, rounding and formatting the parts use.
using System;
using System.Globalization;
using System.Runtime.Serialization;
using CyroRex.Math.Internal;

namespace CyroRex.Math
{
    [DataContract]
    public struct Money : IEquatable<Money>, IComparable<Money>, IComparable, IFormattable
    {
        public Money(decimal amount, string currencyLabel)
        {
            Amount = amount;
            CurrencyLabel = currencyLabel;
        }

        /// <summary>A zero amount in the given currency.</summary>
        public Money(string currencyLabel)
            : this(decimal.Zero, currencyLabel)
        {
        }

        [DataMember]
        public decimal Amount { get; private set; }

        [DataMember]
        public string CurrencyLabel { get; private set; }

        public static Money Create(string currencyLabel) => new Money(currencyLabel);

        public static Money Create(decimal amount, string currencyLabel) => new Money(amount, currencyLabel);

        public Money Round(int decimals = 2) => new Money(decimal.Round(Amount, decimals, MidpointRounding.AwayFromZero), CurrencyLabel);

        public static Money operator +(Money a, Money b) => new Money(a.Amount + b.Amount, UnitHelper.Join(a.CurrencyLabel, b.CurrencyLabel, "currency"));

        public static Money operator -(Money a, Money b) => new Money(a.Amount - b.Amount, UnitHelper.Join(a.CurrencyLabel, b.CurrencyLabel, "currency"));

        public static Money operator -(Money a) => new Money(-a.Amount, a.CurrencyLabel);

        public static Money operator +(Money a, decimal amount) => new Money(a.Amount + amount, a.CurrencyLabel);

        public static Money operator -(Money a, decimal amount) => new Money(a.Amount - amount, a.CurrencyLabel);

        public static Money operator *(Money a, decimal factor) => new Money(a.Amount * factor, a.CurrencyLabel);

        public static Money operator *(decimal factor, Money a) => new Money(a.Amount * factor, a.CurrencyLabel);

        public static Money operator /(Money a, decimal divisor) => new Money(a.Amount / divisor, a.CurrencyLabel);

        public static bool operator ==(Money a, Money b) => a.Equals(b);

        public static bool operator !=(Money a, Money b) => !a.Equals(b);

        public static bool operator <(Money a, Money b) => a.CompareTo(b) < 0;

        public static bool operator >(Money a, Money b) => a.CompareTo(b) > 0;

        public static bool operator <=(Money a, Money b) => a.CompareTo(b) <= 0;

        public static bool operator >=(Money a, Money b) => a.CompareTo(b) >= 0;

        public int CompareTo(Money other)
        {
            UnitHelper.Join(CurrencyLabel, other.CurrencyLabel, "currency");
            return Amount.CompareTo(other.Amount);
        }

        int IComparable.CompareTo(object obj) => obj is Money other ? CompareTo(other) : 1;

        /// <summary>Equal when the amounts are equal (2.5 equals 2.50) in the same currency.</summary>
        public bool Equals(Money other) => Amount == other.Amount && string.Equals(CurrencyLabel ?? string.Empty, other.CurrencyLabel ?? string.Empty, StringComparison.Ordinal);

        public override bool Equals(object obj) => obj is Money other && Equals(other);

        public override int GetHashCode() => Amount.GetHashCode() ^ (CurrencyLabel ?? string.Empty).GetHashCode();

        /// <summary>The amount with two decimals in the current culture, then the currency: "12.50 EUR".</summary>
        public override string ToString() => ToString("N2", CultureInfo.CurrentCulture);

        public string ToString(string format, IFormatProvider formatProvider)
        {
            var amount = Amount.ToString(format ?? "N2", formatProvider);
            return string.IsNullOrEmpty(CurrencyLabel) ? amount : amount + " " + CurrencyLabel;
        }
    }
}
