// Stand-in for the maker's CyroRex.Math.Quantity: an amount in one unit (pieces, kilograms...), with the arithmetic and comparison the parts use.
using System;
using System.Globalization;
using System.Runtime.Serialization;
using CyroRex.Math.Internal;

namespace CyroRex.Math
{
    [DataContract]
    public struct Quantity : IEquatable<Quantity>, IComparable<Quantity>
    {
        public Quantity(decimal amount, string unit)
        {
            Amount = amount;
            Unit = unit;
        }

        [DataMember]
        public decimal Amount { get; private set; }

        [DataMember]
        public string Unit { get; private set; }

        /// <summary>A zero quantity in the given unit.</summary>
        public static Quantity Create(string unit) => new Quantity(decimal.Zero, unit);

        public static Quantity operator +(Quantity a, Quantity b) => new Quantity(a.Amount + b.Amount, UnitHelper.Join(a.Unit, b.Unit, "unit"));

        public static Quantity operator -(Quantity a, Quantity b) => new Quantity(a.Amount - b.Amount, UnitHelper.Join(a.Unit, b.Unit, "unit"));

        public static Quantity operator -(Quantity a) => new Quantity(-a.Amount, a.Unit);

        public static Quantity operator +(Quantity a, decimal amount) => new Quantity(a.Amount + amount, a.Unit);

        public static Quantity operator -(Quantity a, decimal amount) => new Quantity(a.Amount - amount, a.Unit);

        public static Quantity operator *(Quantity a, decimal factor) => new Quantity(a.Amount * factor, a.Unit);

        public static bool operator ==(Quantity a, Quantity b) => a.Equals(b);

        public static bool operator !=(Quantity a, Quantity b) => !a.Equals(b);

        public int CompareTo(Quantity other)
        {
            UnitHelper.Join(Unit, other.Unit, "unit");
            return Amount.CompareTo(other.Amount);
        }

        public bool Equals(Quantity other) => Amount == other.Amount && string.Equals(Unit ?? string.Empty, other.Unit ?? string.Empty, StringComparison.Ordinal);

        public override bool Equals(object obj) => obj is Quantity other && Equals(other);

        public override int GetHashCode() => Amount.GetHashCode() ^ (Unit ?? string.Empty).GetHashCode();

        /// <summary>The amount without trailing zeros in the current culture, then the unit: "1.5 kg".</summary>
        public override string ToString()
        {
            var amount = Amount.ToString("0.############", CultureInfo.CurrentCulture);
            return string.IsNullOrEmpty(Unit) ? amount : amount + " " + Unit;
        }
    }
}
