/*
 * UnitPrice is an immutable per-unit decimal price between -999,999 and 999,999 with up to three
 * decimal places, validated on construction and stored after SetScale(Scale). The implicit
 * conversion from decimal runs the same check and throws ArgumentOutOfRangeException for invalid
 * input. Multiplying by a Quantity, in either operand order, produces a Price rounded to two
 * places. Equality, hashing and ordering compare Amount only.
 */
using CyroRex.CalveTecAdapter.Extensions;
using System;
using System.Diagnostics;
using System.Globalization;

namespace CyroRex.CalveTecAdapter.Models
{
    /// <summary>
    /// Represents product unit price on receipt.
    /// </summary>
    [DebuggerDisplay("Value = {Amount}")]
    public struct UnitPrice : IEquatable<UnitPrice>, IComparable<UnitPrice>, IFormattable
    {
        public const int Min = -999_999;
        public const int Max = 999_999;
        public const int Scale = 3;

        /// <param name="amount">Price amount with maximum <see cref="Scale"/> of decimal places.</param>
        /// <exception cref="ArgumentOutOfRangeException">When <paramref name="amount"/> is invalid.</exception>
        public UnitPrice(decimal amount)
        {
            if (!IsAmountValid(amount)) throw new ArgumentOutOfRangeException(nameof(amount));
            Amount = amount.SetScale(Scale);
        }

        public decimal Amount { get; }

        public static bool IsAmountValid(decimal amount) => amount >= Min && amount <= Max && amount.GetScale() <= Scale;

        public static implicit operator UnitPrice(decimal amount) => new UnitPrice(amount);
        public static implicit operator decimal(UnitPrice unitPrice) => unitPrice.Amount;

        public static Price operator *(UnitPrice unitPrice, Quantity quantity)
        {
            // The exact product is rounded to Price.Scale with midpoints away from zero, so 1.005
            // times 3 = 3.015 becomes 3.02 and -1.005 times 3 becomes -3.02. The cast to Price
            // then re-validates, so a result beyond 9,999,999 in magnitude, such as 100,000 times
            // 100, throws ArgumentOutOfRangeException.
            return (Price)Math.Round(unitPrice.Amount * quantity.Amount, Price.Scale, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Swapping the operands and delegating gives both orders the same rounding and range
        /// check.
        /// </summary>
        public static Price operator *(Quantity quantity, UnitPrice unitPriceAmount) => unitPriceAmount * quantity;

        public override int GetHashCode() => Amount.GetHashCode();
        public override bool Equals(object obj) => obj is UnitPrice p && Equals(p);

        [DebuggerStepThrough]
        public bool Equals(UnitPrice other) => Equals(this, other);
        [DebuggerStepThrough]
        public static bool Equals(UnitPrice x, UnitPrice y) => x.Amount == y.Amount;
        [DebuggerStepThrough]
        public static bool operator ==(UnitPrice x, UnitPrice y) => Equals(x, y);
        [DebuggerStepThrough]
        public static bool operator !=(UnitPrice x, UnitPrice y) => !Equals(x, y);

        public int CompareTo(UnitPrice other) => Amount.CompareTo(other.Amount);

        public string ToString(string format, IFormatProvider provider) => Amount.ToString(format, provider);
        public string ToString(IFormatProvider provider) => Amount.ToString(provider);
        public override string ToString() => ToString(CultureInfo.InvariantCulture);
    }
}
