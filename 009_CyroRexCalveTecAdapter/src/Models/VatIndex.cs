/*
 * VatIndex wraps an integer index from 1 to 5. Both declared constructors and the implicit
 * conversion from int throw ArgumentOutOfRangeException outside that range. default(VatIndex),
 * which TryParse returns on failure, holds 0 because it skips the constructors. The index converts
 * implicitly to int and short and through ToByte, and equality, hashing, CompareTo and the
 * relational operators all compare the wrapped integer. Parse uses the invariant culture and
 * throws on bad input, while TryParse and CanParseToValidVatIndex use the current culture and
 * report failure as false.
 */
using System;
using System.Diagnostics;
using System.Globalization;

namespace CyroRex.CalveTecAdapter.Models
{
    /// <summary>
    /// Represents a VAT rate index from FP.
    /// </summary>
    /// <remarks>
    /// Value is in range from 1 to 5.
    /// </remarks>
    public struct VatIndex : IComparable, IComparable<VatIndex>, IEquatable<VatIndex>, IFormattable
    {
        public const int MinValue = 1;
        public const int MaxValue = 5;

        readonly int value;

        /// <summary>
        /// Chaining through the int constructor re-validates, so copying a default instance holding
        /// 0 throws.
        /// </summary>
        public VatIndex(VatIndex vatIndex)
            : this(vatIndex.value)
        {
        }

        public VatIndex(int value)
        {
            Validate(value);

            this.value = value;
        }

        #region Named values

        /// <summary>
        /// Sadzba nadmera, alebo neplatca DPH.
        /// </summary>
        public static VatIndex ZeroRate => new VatIndex(5);

        #endregion

        public static bool IsValid(int value) => value >= MinValue && value <= MaxValue;

        private static void Validate(int value)
        {
            if (!IsValid(value)) throw new ArgumentOutOfRangeException(nameof(value));
        }

        public static implicit operator VatIndex(int value) => new VatIndex(value);
        public static implicit operator int(VatIndex vatIndex) => vatIndex.value;
        /// <summary>
        /// Values 1 to 5 fit in short and byte, so these narrowing casts lose nothing for a
        /// constructed index.
        /// </summary>
        public static implicit operator short(VatIndex vatIndex) => (short)vatIndex.value;

        public override int GetHashCode() => value.GetHashCode();
        public override bool Equals(object obj) => obj is VatIndex ri && Equals(ri);

        [DebuggerStepThrough]
        public bool Equals(VatIndex other) => Equals(this, other);
        [DebuggerStepThrough]
        public static bool Equals(VatIndex x, VatIndex y) => x.value == y.value;
        [DebuggerStepThrough]
        public static bool operator ==(VatIndex x, VatIndex y) => Equals(x, y);
        [DebuggerStepThrough]
        public static bool operator !=(VatIndex x, VatIndex y) => !Equals(x, y);

        /// <summary>
        /// Null or any non-VatIndex object fails the type pattern and throws ArgumentException
        /// instead of being ordered.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is VatIndex vatIndex) return CompareTo(vatIndex);

            throw new ArgumentException("Object is not VatIndex.", nameof(obj));
        }

        public int CompareTo(VatIndex other) => value.CompareTo(other.value);

        public byte ToByte() => (byte)value;

        public string ToString(string format) => ToString(format, CultureInfo.InvariantCulture);
        public string ToString(string format, IFormatProvider provider) => value.ToString(format, provider);
        /// <summary>
        /// This overload formats with the current culture, whereas ToString(format) pins the
        /// invariant culture.
        /// </summary>
        public override string ToString() => value.ToString();

        #region Parse methods

        /// <summary>
        /// NumberStyles.Integer allows surrounding whitespace and a leading sign, so " 3 " parses
        /// to 3, while "7" parses as an int and then the constructor throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static VatIndex Parse(string s)
        {
            var value = int.Parse(s, NumberStyles.Integer, CultureInfo.InvariantCulture);

            return new VatIndex(value);
        }

        public static bool TryParse(string s, out VatIndex receiptNumber)
        {
            // Parses with the current culture, unlike Parse. A number outside 1 to 5 returns
            // false rather than throwing from the constructor.
            bool success = int.TryParse(s, out int rnn) && IsValid(rnn);
            receiptNumber = success ? new VatIndex(rnn) : default(VatIndex);

            return success;
        }

        /// <summary>
        /// Applies the same test as TryParse but discards the parsed number.
        /// </summary>
        public static bool CanParseToValidVatIndex(string s) => int.TryParse(s, out int i) && IsValid(i);

        #endregion  /Parse methods

        [DebuggerStepThrough]
        public static bool operator <(VatIndex left, VatIndex right) => left.CompareTo(right) < 0;
        [DebuggerStepThrough]
        public static bool operator <=(VatIndex left, VatIndex right) => left.CompareTo(right) <= 0;
        [DebuggerStepThrough]
        public static bool operator >(VatIndex left, VatIndex right) => left.CompareTo(right) > 0;
        [DebuggerStepThrough]
        public static bool operator >=(VatIndex left, VatIndex right) => left.CompareTo(right) >= 0;
    }
}
