/*
 * Wraps an int limited to 0–9999 in an immutable value type. Every way of making one ends in the
 * int constructor, which calls Validate: the int and string conversions, the copy constructor and
 * the arithmetic operators. Parse and the string conversions read decimal text with the invariant
 * culture, and ToString writes it back zero-padded to four digits, so 42 round-trips as "0042".
 * Equality, hashing and ordering all compare the wrapped int directly, and default(DataLength)
 * holds 0, which is inside the range.
 */
using System;
using System.Globalization;

namespace CyroRex.PosTerminal.Prtc02.Models
{
    /// <summary>
    /// Gets or sets fixed four digit numeric datafield with data length 0000 - 9999 and total length 0004.
    /// </summary>
    internal struct DataLength : IComparable, IComparable<DataLength>, IEquatable<DataLength>, IFormattable
    {
        /// <summary>
        /// Inclusive bounds checked by IsValid; StringLength sets how many digits ToString pads to.
        /// </summary>
        public const int MinValue = 0;
        public const int MaxValue = 9999;
        public const int StringLength = 4;

        public static readonly DataLength One = new DataLength(1);

        private readonly int value;

        /// <summary>
        /// Copies by re-running the int constructor, so the copy is validated again rather than
        /// taken as is.
        /// </summary>
        public DataLength(DataLength value) : this(value.value)
        { }

        public DataLength(int value)
        {
            // Values outside 0–9999 throw ArgumentOutOfRangeException before the field is set; for
            // example 10000 throws and 9999 is kept.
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
        /// Null text becomes a null nullable instead of throwing. Any other text goes through Parse
        /// and can still throw on bad digits or an out-of-range number.
        /// </summary>
        public static implicit operator DataLength?(string value)
        {
            return value != null
                ? Parse(value)
                : (DataLength?)null;
        }

        /// <summary>
        /// Unlike the nullable conversion above, null is rejected here with ArgumentNullException.
        /// </summary>
        public static implicit operator DataLength(string value)
        {
            return Parse(value ?? throw new ArgumentNullException(nameof(value)));
        }

        public static implicit operator DataLength(int value)
        {
            return new DataLength(value);
        }

        public static implicit operator int(DataLength value)
        {
            return value.value;
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj is DataLength)
            {
                DataLength right = (DataLength)obj;
                return Equals(right);
            }

            return false;
        }

        public bool Equals(DataLength other)
        {
            return Equals(this, other);
        }

        public static bool Equals(DataLength x, DataLength y)
        {
            return x.value == y.value;
        }

        public static bool operator ==(DataLength x, DataLength y)
        {
            return Equals(x, y);
        }

        public static bool operator !=(DataLength x, DataLength y)
        {
            return !Equals(x, y);
        }

        /// <summary>
        /// Adds as int and converts back through the validating constructor, so 9990 + 10 = 10000
        /// throws ArgumentOutOfRangeException instead of wrapping or clamping.
        /// </summary>
        public static DataLength operator +(DataLength x, DataLength y)
        {
            return (DataLength)(x.value + y.value);
        }

        public static DataLength operator -(DataLength x, DataLength y)
        {
            return (DataLength)(x.value - y.value);
        }

        public static DataLength operator ++(DataLength x)
        {
            return (DataLength)(x.value + 1);
        }

        /// <summary>
        /// Decrementing 0 gives -1, which the constructor rejects, so there is no step below zero.
        /// </summary>
        public static DataLength operator --(DataLength x)
        {
            return (DataLength)(x.value - 1);
        }

        /// <summary>
        /// Null, a plain int or any other type throws ArgumentException instead of returning an
        /// ordering.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is DataLength)
            {
                DataLength right = (DataLength)obj;
                return CompareTo(right);
            }

            throw new ArgumentException("Object is not response code.", nameof(obj));
        }

        public int CompareTo(DataLength other)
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
            // The format string becomes "D4", which left-pads with zeros: 7 gives "0007" and 9999
            // gives "9999".
            return ToString("D" + StringLength, CultureInfo.InvariantCulture);
        }

        public static DataLength Parse(string s)
        {
            // int.Parse allows surrounding whitespace and a leading sign. Null, non-numeric text
            // and int overflow throw from int.Parse, and a number outside 0–9999 throws from the
            // constructor. For example, "0042" gives 42 and "10000" throws
            // ArgumentOutOfRangeException.
            int value = int.Parse(s, CultureInfo.InvariantCulture);
            return new DataLength(value);
        }

        public static bool TryParse(string s, out DataLength receiptNumber)
        {
            // IsValid is checked before construction, so an out-of-range number returns false
            // instead of throwing. On failure the out value is default, holding 0.
            bool success = int.TryParse(s, out int value) && IsValid(value);
            receiptNumber = success
                ? new DataLength(value)
                : default(DataLength);
            return success;
        }

        public static bool operator <(DataLength left, DataLength right)
        {
            return left.CompareTo(right) < 0;
        }

        public static bool operator <=(DataLength left, DataLength right)
        {
            return left.CompareTo(right) <= 0;
        }

        public static bool operator >(DataLength left, DataLength right)
        {
            return left.CompareTo(right) > 0;
        }

        public static bool operator >=(DataLength left, DataLength right)
        {
            return left.CompareTo(right) >= 0;
        }
    }
}
