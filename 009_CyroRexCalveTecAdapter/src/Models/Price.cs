/*
 * Price is an immutable decimal amount that must lie between -9,999,999 and 9,999,999 with at most
 * two decimal places, and it is stored after SetScale(Scale). The implicit conversion from decimal
 * calls the same constructor, so assigning an invalid decimal throws ArgumentOutOfRangeException
 * where the conversion happens. Equality, hashing and ordering compare Amount alone. The
 * parameterless ToString formats with the invariant culture.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using CyroRex.CalveTecAdapter.Extensions;

namespace CyroRex.CalveTecAdapter.Models
{
    /// <summary>
    /// Represents price amount.
    /// </summary>
    [DebuggerDisplay("Value = {Amount}")]
    public struct Price : IEquatable<Price>, IComparable<Price>, IFormattable
    {
        public const int Min = -9_999_999;
        public const int Max = 9_999_999;
        public const int Scale = 2;

        /// <param name="amount">Price amount with maximum <see cref="Scale"/> of decimal places.</param>
        /// <exception cref="ArgumentOutOfRangeException">When <paramref name="amount"/> is invalid.</exception>
        public Price(decimal amount)
        {
            // Validation runs on the raw argument before rescaling, so an amount with three
            // decimal places such as 1.005 is rejected rather than rounded.
            if (!IsAmountValid(amount)) throw new ArgumentOutOfRangeException(nameof(amount));
            Amount = amount.SetScale(Scale);
        }

        public decimal Amount { get; }

        public static bool IsAmountValid(decimal amount) => amount >= Min && amount <= Max && amount.GetScale() <= Scale;

        public static implicit operator Price(decimal amount) => new Price(amount);
        public static implicit operator decimal(Price price) => price.Amount;

        public override int GetHashCode() => Amount.GetHashCode();
        public override bool Equals(object obj) => obj is Price p && Equals(p);

        /// <summary>
        /// Min is the negation of Max, so the absolute value of any valid amount stays in range and
        /// the re-validating cast cannot throw.
        /// </summary>
        public Price Abs() => (Price)Math.Abs(Amount);

        [DebuggerStepThrough]
        public bool Equals(Price other) => Equals(this, other);
        [DebuggerStepThrough]
        public static bool Equals(Price x, Price y) => x.Amount == y.Amount;
        [DebuggerStepThrough]
        public static bool operator ==(Price x, Price y) => Equals(x, y);
        [DebuggerStepThrough]
        public static bool operator !=(Price x, Price y) => !Equals(x, y);

        public int CompareTo(Price other) => Amount.CompareTo(other.Amount);

        public string ToString(string format, IFormatProvider provider) => Amount.ToString(format, provider);
        public string ToString(IFormatProvider provider) => Amount.ToString(provider);
        public override string ToString() => ToString(CultureInfo.InvariantCulture);
    }
}
