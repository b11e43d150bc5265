/*
 * Holds a payment index restricted to 1 through 5, enforced by the constructor and by the implicit
 * conversion from int, both of which throw ArgumentOutOfRangeException outside that range. Parse
 * throws on bad input and TryParse reports failure instead. CanParseToValidPaymentIndex gives the
 * same yes-or-no answer as TryParse without producing a value. Comparisons, equality and hashing
 * use the stored int.
 */
using System;
using System.Globalization;


namespace CyroRex.CalveTecAdapter.Models
{
    public struct PaymentIndex : IComparable, IComparable<PaymentIndex>, IEquatable<PaymentIndex>, IFormattable
    {
        public const int MinValue = 1;
        public const int MaxValue = 5;

        readonly int value;


        public PaymentIndex(PaymentIndex paymentIndex)
            : this(paymentIndex.value)
        { }


        public PaymentIndex(int value)
        {
            Validate(value);

            this.value = value;
        }


        public static bool IsValid(int value) => value >= MinValue && value <= MaxValue;


        static void Validate(int value)
        {
            if (!IsValid(value))
                throw new ArgumentOutOfRangeException(nameof(value));
        }


        public static implicit operator PaymentIndex(int value) => new PaymentIndex(value);


        public static implicit operator int(PaymentIndex paymentIndex) => paymentIndex.value;


        /// <summary>
        /// The short and byte casts cannot lose information for a valid index, because the value is
        /// at most 5.
        /// </summary>
        public static implicit operator short(PaymentIndex paymentIndex) => (short)paymentIndex.value;


        public override int GetHashCode() => value.GetHashCode();


        public override bool Equals(object obj) => obj is PaymentIndex && Equals((PaymentIndex)obj);


        public bool Equals(PaymentIndex other) => Equals(this, other);


        public static bool Equals(PaymentIndex x, PaymentIndex y) => x.value == y.value;


        public static bool operator ==(PaymentIndex x, PaymentIndex y) => Equals(x, y);


        public static bool operator !=(PaymentIndex x, PaymentIndex y) => !Equals(x, y);


        public int CompareTo(object obj)
        {
            // Anything other than a boxed PaymentIndex, null included, throws ArgumentException.
            if (obj is PaymentIndex)
            {
                var paymentIndex = (PaymentIndex)obj;
                return CompareTo(paymentIndex);
            }

            throw new ArgumentException("Object is not PaymentIndex.", nameof(obj));
        }


        public int CompareTo(PaymentIndex other) => value.CompareTo(other.value);


        public byte ToByte() => (byte)value;


        /// <summary>
        /// With only a format, the invariant culture is used; the parameterless ToString uses the
        /// current culture.
        /// </summary>
        public string ToString(string format) =>
            ToString(format, CultureInfo.InvariantCulture);


        public string ToString(string format, IFormatProvider provider) =>
            value.ToString(format, provider);


        public override string ToString() =>
            value.ToString();


        public static PaymentIndex Parse(string s)
        {
            // int.Parse throws for null, non-numeric or overflowing text. A number such as "6"
            // parses, but the constructor then throws ArgumentOutOfRangeException.
            var index = int.Parse(s, CultureInfo.InvariantCulture);
            return new PaymentIndex(index);
        }


        public static bool TryParse(string s, out PaymentIndex receiptNumber)
        {
            // Parses with the current culture, unlike Parse. For example, "3" gives true and index
            // 3, while "7", "abc" or null give false.
            var result = int.TryParse(s, out var parsedValue) && IsValid(parsedValue);
            // On failure the out value is the default instance, whose stored value is 0, outside
            // the valid range.
            receiptNumber = result ? new PaymentIndex(parsedValue) : default(PaymentIndex);

            return result;
        }


        public static bool CanParseToValidPaymentIndex(string s) =>
            int.TryParse(s, out var parsedValue) && IsValid(parsedValue);


        public static bool operator <(PaymentIndex left, PaymentIndex right) => left.CompareTo(right) < 0;


        public static bool operator <=(PaymentIndex left, PaymentIndex right) => left.CompareTo(right) <= 0;


        public static bool operator >(PaymentIndex left, PaymentIndex right) => left.CompareTo(right) > 0;


        public static bool operator >=(PaymentIndex left, PaymentIndex right) => left.CompareTo(right) >= 0;
    }
}
