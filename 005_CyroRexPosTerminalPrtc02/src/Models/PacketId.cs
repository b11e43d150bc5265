/*
 * Wraps an int limited to 1–9999 in an immutable value type, so zero is not a valid packet number.
 * Every creation path goes through the validating int constructor: the int and string conversions,
 * the copy constructor, Parse and the arithmetic and increment operators. Text is read as an
 * invariant-culture integer and written back as four zero-padded digits, so 5 becomes "0005".
 * default(PacketId) skips the constructor and holds 0, below MinValue.
 */
using System;
using System.Globalization;

namespace CyroRex.PosTerminal.Prtc02.Models
{
    /// <summary>
    /// Gets or sets fixed four digit numeric datafield with data length 0001 - 9999 and total length 0004.
    /// </summary>
    internal struct PacketId : IComparable, IComparable<PacketId>, IEquatable<PacketId>, IFormattable
    {
        /// <summary>
        /// Inclusive range used by IsValid; StringLength is the width ToString pads to.
        /// </summary>
        public const int MinValue = 1;
        public const int MaxValue = 9999;
        public const int StringLength = 4;

        /// <summary>
        /// Lowest valid value, built through the validating constructor.
        /// </summary>
        public static readonly PacketId First = new PacketId(1);

        private readonly int value;

        public PacketId(PacketId value) : this(value.value)
        { }

        public PacketId(int value)
        {
            // 0 and 10000 both throw ArgumentOutOfRangeException; only 1–9999 reach the field.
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
        /// A null string maps to a null nullable instead of throwing; other text is parsed and
        /// validated by Parse.
        /// </summary>
        public static implicit operator PacketId?(string value)
        {
            return value != null
                ? Parse(value)
                : (PacketId?)null;
        }

        /// <summary>
        /// Null is rejected with ArgumentNullException here, unlike the nullable conversion.
        /// </summary>
        public static implicit operator PacketId(string value)
        {
            return Parse(value ?? throw new ArgumentNullException(nameof(value)));
        }

        public static implicit operator PacketId(int value)
        {
            return new PacketId(value);
        }

        public static implicit operator int(PacketId value)
        {
            return value.value;
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj is PacketId)
            {
                PacketId right = (PacketId)obj;
                return Equals(right);
            }

            return false;
        }

        public bool Equals(PacketId other)
        {
            return Equals(this, other);
        }

        public static bool Equals(PacketId x, PacketId y)
        {
            return x.value == y.value;
        }

        public static bool operator ==(PacketId x, PacketId y)
        {
            return Equals(x, y);
        }

        public static bool operator !=(PacketId x, PacketId y)
        {
            return !Equals(x, y);
        }

        public static PacketId operator +(PacketId x, PacketId y)
        {
            return (PacketId)(x.value + y.value);
        }

        public static PacketId operator -(PacketId x, PacketId y)
        {
            return (PacketId)(x.value - y.value);
        }

        /// <summary>
        /// The result is revalidated, so incrementing 9999 throws ArgumentOutOfRangeException
        /// rather than wrapping back to First.
        /// </summary>
        public static PacketId operator ++(PacketId x)
        {
            return (PacketId)(x.value + 1);
        }

        /// <summary>
        /// Decrementing 1 gives 0, which is below MinValue and throws.
        /// </summary>
        public static PacketId operator --(PacketId x)
        {
            return (PacketId)(x.value - 1);
        }

        /// <summary>
        /// Throws ArgumentException for null or any object that is not a boxed PacketId.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is PacketId)
            {
                PacketId right = (PacketId)obj;
                return CompareTo(right);
            }

            throw new ArgumentException("Object is not response code.", nameof(obj));
        }

        public int CompareTo(PacketId other)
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
            // Produces the format "D4", so 12 becomes "0012".
            return ToString("D" + StringLength, CultureInfo.InvariantCulture);
        }

        public static PacketId Parse(string s)
        {
            // int.Parse throws on null, on non-numeric text and on overflow. The constructor then
            // rejects 0 and anything above 9999, so "0000" throws while "0001" gives 1.
            int value = int.Parse(s, CultureInfo.InvariantCulture);
            return new PacketId(value);
        }

        public static bool TryParse(string s, out PacketId receiptNumber)
        {
            // The range is checked before construction, so "0" or "10000" returns false instead of
            // throwing. On failure the out value is default, whose stored value is 0.
            bool success = int.TryParse(s, out int value) && IsValid(value);
            receiptNumber = success
                ? new PacketId(value)
                : default(PacketId);
            return success;
        }

        public static bool operator <(PacketId left, PacketId right)
        {
            return left.CompareTo(right) < 0;
        }

        public static bool operator <=(PacketId left, PacketId right)
        {
            return left.CompareTo(right) <= 0;
        }

        public static bool operator >(PacketId left, PacketId right)
        {
            return left.CompareTo(right) > 0;
        }

        public static bool operator >=(PacketId left, PacketId right)
        {
            return left.CompareTo(right) >= 0;
        }
    }
}
