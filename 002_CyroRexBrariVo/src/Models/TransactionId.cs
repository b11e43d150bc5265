/*
 * Represents a transaction number from 0 to 99999 as an immutable value type. The constructor
 * validates the range, and conversions from int or string, the arithmetic operators and Parse all
 * go through it. A result outside the range therefore throws ArgumentOutOfRangeException instead
 * of wrapping. The text form is always five digits with leading zeros, and equality, ordering and
 * hashing use the underlying int.
 */
using System;
using System.Globalization;

namespace CyroRex.BrariVo.Models
{
    public struct TransactionId : IComparable, IComparable<TransactionId>, IEquatable<TransactionId>, IFormattable
    {
        public const int MinValue = 0;
        public const int MaxValue = 99999;

        /// <summary>
        /// Matches the digit count of MaxValue, which is the width ToString pads to.
        /// </summary>
        public const int StringLength = 5;

        private readonly int value;

        public TransactionId(TransactionId value) : this(value.value) { }

        public TransactionId(int value)
        {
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
                throw new ArgumentOutOfRangeException(nameof(value));
        }

        /// <summary>
        /// Null yields a null TransactionId? rather than throwing. Any other string is parsed, so
        /// text that is not a number in range throws.
        /// </summary>
        public static implicit operator TransactionId?(string value) => value == null ? default(TransactionId?) : Parse(value);
        /// <summary>
        /// Unlike the nullable conversion, a null string here throws ArgumentNullException.
        /// </summary>
        public static implicit operator TransactionId(string value) => Parse(value ?? throw new ArgumentNullException(nameof(value)));
        public static implicit operator TransactionId(int value) => new TransactionId(value);
        public static implicit operator int(TransactionId value) => value.value;

        public override int GetHashCode() => value.GetHashCode();
        public override bool Equals(object obj) => obj is TransactionId i && Equals(i);
        public bool Equals(TransactionId other) => Equals(this, other);

        public static bool Equals(TransactionId x, TransactionId y) => x.value == y.value;

        public static bool operator ==(TransactionId x, TransactionId y) => Equals(x, y);
        public static bool operator !=(TransactionId x, TransactionId y) => !Equals(x, y);

        /// <summary>
        /// Results pass back through the int conversion and its range check, so 60000 + 50000 =
        /// 110000 throws, as does 3 - 5 = -2.
        /// </summary>
        public static TransactionId operator +(TransactionId x, TransactionId y) => (x.value + y.value);
        public static TransactionId operator -(TransactionId x, TransactionId y) => (x.value - y.value);
        /// <summary>
        /// Incrementing 99999 or decrementing 0 throws rather than wrapping around.
        /// </summary>
        public static TransactionId operator ++(TransactionId x) => (x.value + 1);
        public static TransactionId operator --(TransactionId x) => (x.value - 1);

        public int CompareTo(object obj)
        {
            if (obj is TransactionId i)
                return CompareTo(i);
            throw new ArgumentException("Object is not response code.", nameof(obj));
        }
        public int CompareTo(TransactionId other) => value.CompareTo(other.value);

        public string ToString(string format) => value.ToString(format);
        public string ToString(string format, IFormatProvider provider) => value.ToString(format, provider);
        /// <summary>
        /// Pads to five digits using the invariant culture, so 42 becomes "00042".
        /// </summary>
        public override string ToString() => ToString("00000", CultureInfo.InvariantCulture);

        /// <summary>
        /// Accepts leading zeros, so "00042" parses to 42. Non-numeric text throws FormatException,
        /// a value beyond the int range throws OverflowException, and a valid int outside 0 to
        /// 99999 throws ArgumentOutOfRangeException from the constructor.
        /// </summary>
        public static TransactionId Parse(string s)
        {
            var value = int.Parse(s, CultureInfo.InvariantCulture);
            return new TransactionId(value);
        }

        /// <summary>
        /// Checks the range before constructing, so no exception escapes for bad input. On failure
        /// the out value is the default, which holds 0.
        /// </summary>
        public static bool TryParse(string s, out TransactionId receiptNumber)
        {
            var success = int.TryParse(s, out var value) && IsValid(value);
            receiptNumber = success ? new TransactionId(value) : default;
            return success;
        }

        public static bool operator <(TransactionId left, TransactionId right) => left.CompareTo(right) < 0;
        public static bool operator <=(TransactionId left, TransactionId right) => left.CompareTo(right) <= 0;
        public static bool operator >(TransactionId left, TransactionId right) => left.CompareTo(right) > 0;
        public static bool operator >=(TransactionId left, TransactionId right) => left.CompareTo(right) >= 0;
    }
}
