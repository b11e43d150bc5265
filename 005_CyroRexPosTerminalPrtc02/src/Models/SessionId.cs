/*
 * Wraps an int limited to 0–9999 in an immutable value type, for a four-digit numeric field. The
 * int constructor validates the range, and every other creation path reaches it: the int and
 * string conversions, the copy constructor, Parse and the arithmetic operators. Invariant-culture
 * text is read in, and ToString writes four zero-padded digits, so 300 becomes "0300".
 * default(SessionId) is 0, a valid value.
 */
using System;
using System.Globalization;

namespace CyroRex.PosTerminal.Prtc02.Models
{
    /// <summary>
    /// Gets or sets fixed four digit numeric datafield with data length 0000 - 9999 and total length 0004.
    /// </summary>
    internal struct SessionId : IComparable, IComparable<SessionId>, IEquatable<SessionId>, IFormattable
    {
        /// <summary>
        /// Inclusive range checked by IsValid; StringLength sets the padded width used by ToString.
        /// </summary>
        public const int MinValue = 0;
        public const int MaxValue = 9999;
        public const int StringLength = 4;

        private readonly int value;

        /// <summary>
        /// Re-runs the int constructor on the source value, so the copy is validated again.
        /// </summary>
        public SessionId(SessionId value) : this(value.value)
        { }

        public SessionId(int value)
        {
            // Rejects -1 and 10000 with ArgumentOutOfRangeException; 0 and 9999 are accepted.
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
        /// Null stays null instead of throwing; any other text must parse and be in range.
        /// </summary>
        public static implicit operator SessionId?(string value)
        {
            return value != null
                ? Parse(value)
                : (SessionId?)null;
        }

        /// <summary>
        /// Null throws ArgumentNullException in this non-nullable conversion.
        /// </summary>
        public static implicit operator SessionId(string value)
        {
            return Parse(value ?? throw new ArgumentNullException(nameof(value)));
        }

        public static implicit operator SessionId(int value)
        {
            return new SessionId(value);
        }

        public static implicit operator int(SessionId value)
        {
            return value.value;
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj is SessionId)
            {
                SessionId right = (SessionId)obj;
                return Equals(right);
            }

            return false;
        }

        public bool Equals(SessionId other)
        {
            return Equals(this, other);
        }

        public static bool Equals(SessionId x, SessionId y)
        {
            return x.value == y.value;
        }

        public static bool operator ==(SessionId x, SessionId y)
        {
            return Equals(x, y);
        }

        public static bool operator !=(SessionId x, SessionId y)
        {
            return !Equals(x, y);
        }

        /// <summary>
        /// Sums as int and converts back through the constructor, so 5000 + 5000 = 10000 throws
        /// rather than wrapping to 0000.
        /// </summary>
        public static SessionId operator +(SessionId x, SessionId y)
        {
            return (SessionId)(x.value + y.value);
        }

        public static SessionId operator -(SessionId x, SessionId y)
        {
            return (SessionId)(x.value - y.value);
        }

        public static SessionId operator ++(SessionId x)
        {
            // 9999 incremented gives 10000, which is rejected.
            return (SessionId)(x.value + 1);
        }

        public static SessionId operator --(SessionId x)
        {
            // 0 decremented gives -1, which is rejected.
            return (SessionId)(x.value - 1);
        }

        /// <summary>
        /// Throws ArgumentException for null or any object that is not a boxed SessionId.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is SessionId)
            {
                SessionId right = (SessionId)obj;
                return CompareTo(right);
            }

            throw new ArgumentException("Object is not response code.", nameof(obj));
        }

        public int CompareTo(SessionId other)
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
            // Format "D4" zero-pads: 3 becomes "0003".
            return ToString("D" + StringLength, CultureInfo.InvariantCulture);
        }

        public static SessionId Parse(string s)
        {
            // int.Parse throws on null, malformed or overflowing text. The constructor then
            // rejects results outside 0–9999, so "9999" works and "10000" throws.
            int value = int.Parse(s, CultureInfo.InvariantCulture);
            return new SessionId(value);
        }

        public static bool TryParse(string s, out SessionId receiptNumber)
        {
            // IsValid is checked before construction, so out-of-range text returns false instead
            // of throwing. On failure the out value is default, holding 0.
            bool success = int.TryParse(s, out int value) && IsValid(value);
            receiptNumber = success
                ? new SessionId(value)
                : default(SessionId);
            return success;
        }

        public static bool operator <(SessionId left, SessionId right)
        {
            return left.CompareTo(right) < 0;
        }

        public static bool operator <=(SessionId left, SessionId right)
        {
            return left.CompareTo(right) <= 0;
        }

        public static bool operator >(SessionId left, SessionId right)
        {
            return left.CompareTo(right) > 0;
        }

        public static bool operator >=(SessionId left, SessionId right)
        {
            return left.CompareTo(right) >= 0;
        }
    }
}
