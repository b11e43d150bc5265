/*
 * Wraps an int limited to 0–99 in an immutable value type, for a two-digit numeric field. Every
 * creation path ends in the int constructor, which validates the range: the int and string
 * conversions, the copy constructor, Parse and the arithmetic operators. Parsing uses
 * invariant-culture integer rules, and ToString pads to two digits, so 1 is written as "01".
 * Equality, hashing and ordering compare the wrapped int, and default(ProtocolVersion) holds 0,
 * which is valid.
 */
using System;
using System.Globalization;

namespace CyroRex.PosTerminal.Prtc02.Models
{
    /// <summary>
    /// Gets or sets fixed two digit numeric datafield with data length 00 - 99 and total length 0002.
    /// </summary>
    internal struct ProtocolVersion : IComparable, IComparable<ProtocolVersion>, IEquatable<ProtocolVersion>, IFormattable
    {
        /// <summary>
        /// Inclusive bounds checked by IsValid; StringLength is the digit count ToString pads to.
        /// </summary>
        public const int MinValue = 0;
        public const int MaxValue = 99;
        public const int StringLength = 2;

        private readonly int value;

        /// <summary>
        /// Copies through the int constructor, so the copied value is checked again.
        /// </summary>
        public ProtocolVersion(ProtocolVersion value) : this(value.value)
        { }

        public ProtocolVersion(int value)
        {
            // 100 or -1 throws ArgumentOutOfRangeException before the field is assigned.
            Validate(value);
            this.value = value;
        }

        public static bool IsValid(int value)
        {
            return value >= MinValue && value <= MaxValue;
        }

        private static void Validate(int value)
        {
            if (!IsValid(value))
            {
                throw new ArgumentOutOfRangeException(nameof(value));
            }
        }

        /// <summary>
        /// Null text gives a null nullable; non-null text can still throw from Parse.
        /// </summary>
        public static implicit operator ProtocolVersion?(string value)
        {
            return value != null
                ? Parse(value)
                : (ProtocolVersion?)null;
        }

        /// <summary>
        /// Null throws ArgumentNullException, whereas the nullable conversion above returns null.
        /// </summary>
        public static implicit operator ProtocolVersion(string value)
        {
            return Parse(value ?? throw new ArgumentNullException(nameof(value)));
        }

        public static implicit operator ProtocolVersion(int value)
        {
            return new ProtocolVersion(value);
        }

        public static implicit operator int(ProtocolVersion value)
        {
            return value.value;
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj is ProtocolVersion)
            {
                ProtocolVersion right = (ProtocolVersion)obj;
                return Equals(right);
            }

            return false;
        }

        public bool Equals(ProtocolVersion other)
        {
            return Equals(this, other);
        }

        public static bool Equals(ProtocolVersion x, ProtocolVersion y)
        {
            return x.value == y.value;
        }

        public static bool operator ==(ProtocolVersion x, ProtocolVersion y)
        {
            return Equals(x, y);
        }

        public static bool operator !=(ProtocolVersion x, ProtocolVersion y)
        {
            return !Equals(x, y);
        }

        /// <summary>
        /// The int sum is revalidated, so 60 + 40 = 100 throws ArgumentOutOfRangeException instead
        /// of wrapping to 00.
        /// </summary>
        public static ProtocolVersion operator +(ProtocolVersion x, ProtocolVersion y)
        {
            return (ProtocolVersion)(x.value + y.value);
        }

        public static ProtocolVersion operator -(ProtocolVersion x, ProtocolVersion y)
        {
            return (ProtocolVersion)(x.value - y.value);
        }

        /// <summary>
        /// Incrementing 99 gives 100 and throws.
        /// </summary>
        public static ProtocolVersion operator ++(ProtocolVersion x)
        {
            return (ProtocolVersion)(x.value + 1);
        }

        /// <summary>
        /// Decrementing 0 gives -1 and throws.
        /// </summary>
        public static ProtocolVersion operator --(ProtocolVersion x)
        {
            return (ProtocolVersion)(x.value - 1);
        }

        /// <summary>
        /// Anything that is not a boxed ProtocolVersion, null included, throws ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is ProtocolVersion)
            {
                ProtocolVersion right = (ProtocolVersion)obj;
                return CompareTo(right);
            }

            throw new ArgumentException("Object is not response code.", nameof(obj));
        }

        public int CompareTo(ProtocolVersion other)
        {
            return value.CompareTo(other.value);
        }

        public string ToString(string format)
        {
            return value.ToString(format);
        }

        public string ToString(string format, IFormatProvider provider)
        {
            return value.ToString(format, provider);
        }

        public override string ToString()
        {
            // The format string is "D2": 5 becomes "05". Values 10–99 print unchanged.
            return ToString("D" + StringLength, CultureInfo.InvariantCulture);
        }

        public static ProtocolVersion Parse(string s)
        {
            // int.Parse throws on null, non-numeric text or overflow. The constructor then
            // enforces 0–99, so "07" gives 7 and "100" throws ArgumentOutOfRangeException.
            int value = int.Parse(s, CultureInfo.InvariantCulture);
            return new ProtocolVersion(value);
        }

        public static bool TryParse(string s, out ProtocolVersion receiptNumber)
        {
            // IsValid runs before construction, so "100" returns false without throwing. A failed
            // parse leaves default in the out value, which is 0.
            bool success = int.TryParse(s, out int value) && IsValid(value);
            receiptNumber = success
                ? new ProtocolVersion(value)
                : default(ProtocolVersion);
            return success;
        }

        public static bool operator <(ProtocolVersion left, ProtocolVersion right)
        {
            return left.CompareTo(right) < 0;
        }

        public static bool operator <=(ProtocolVersion left, ProtocolVersion right)
        {
            return left.CompareTo(right) <= 0;
        }

        public static bool operator >(ProtocolVersion left, ProtocolVersion right)
        {
            return left.CompareTo(right) > 0;
        }

        public static bool operator >=(ProtocolVersion left, ProtocolVersion right)
        {
            return left.CompareTo(right) >= 0;
        }
    }
}
