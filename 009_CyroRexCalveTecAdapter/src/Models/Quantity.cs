/*
 * Quantity is an immutable non-negative decimal amount of at most 10,000,000 with up to three
 * decimal places, checked on construction and stored after SetScale(Scale). The implicit
 * conversion from decimal calls the same constructor, so assigning an out-of-range or over-precise
 * decimal throws ArgumentOutOfRangeException. Multiplying a Quantity by a UnitPrice yields a
 * Price. Equality, hashing and ordering compare only Amount.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using CyroRex.CalveTecAdapter.Extensions;

namespace CyroRex.CalveTecAdapter.Models
{
    /// <summary>
    /// Represents quantity amount of products.
    /// </summary>
    [DebuggerDisplay("Value = {Amount}")]
    public struct Quantity : IEquatable<Quantity>, IComparable<Quantity>, IFormattable
    {
        public const int Min = 0;
        public const int Max = 10_000_000;
        public const int Scale = 3;

        /// <param name="amount">Amount with maximum <see cref="Scale"/> of decimal places.</param>
        /// <exception cref="ArgumentOutOfRangeException">When <paramref name="amount"/> is invalid.</exception>
        public Quantity(decimal amount)
        {
            // Zero is accepted and negatives are not: -0.5 fails amount >= Min, and 0.0005 fails
            // the scale test because it has four decimal places.
            if (!IsAmountValid(amount)) throw new ArgumentOutOfRangeException(nameof(amount));
            Amount = amount.SetScale(Scale);
        }

        public decimal Amount { get; }

        public static bool IsAmountValid(decimal amount) => amount >= Min && amount <= Max && amount.GetScale() <= Scale;

        public static implicit operator Quantity(decimal amount) => new Quantity(amount);
        public static implicit operator decimal(Quantity quantity) => quantity.Amount;

        public override int GetHashCode() => Amount.GetHashCode();
        public override bool Equals(object obj) => obj is Quantity p && Equals(p);

        [DebuggerStepThrough]
        public bool Equals(Quantity other) => Equals(this, other);
        [DebuggerStepThrough]
        public static bool Equals(Quantity x, Quantity y) => x.Amount == y.Amount;
        [DebuggerStepThrough]
        public static bool operator ==(Quantity x, Quantity y) => Equals(x, y);
        [DebuggerStepThrough]
        public static bool operator !=(Quantity x, Quantity y) => !Equals(x, y);

        public int CompareTo(Quantity other) => Amount.CompareTo(other.Amount);

        public string ToString(string format, IFormatProvider provider) => Amount.ToString(format, provider);
        public string ToString(IFormatProvider provider) => Amount.ToString(provider);
        /// <summary>
        /// The parameterless overload pins the invariant culture, so the decimal separator is a dot
        /// whatever the thread's culture is.
        /// </summary>
        public override string ToString() => ToString(CultureInfo.InvariantCulture);
    }
}
