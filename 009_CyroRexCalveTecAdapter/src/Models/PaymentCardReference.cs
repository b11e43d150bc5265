/*
 * Holds a payment card reference of 1 to 10 non-control characters. The text is checked after it
 * reaches the Text base, and failure throws ArgumentException. Implicit conversion passes null
 * through as null and sends every other string to the constructor. Equality and hashing use the
 * exact text, case-sensitive.
 */
using System;
using System.Linq;


namespace CyroRex.CalveTecAdapter.Models
{
    public sealed class PaymentCardReference : Text
    {
        public const byte MinLength = 1;
        public const byte MaxLength = 10;


        public PaymentCardReference(string text)
            : base(text)
        {
            Validate(text);
        }


        static void Validate(string text)
        {
            if (!IsValid(text))
                throw new ArgumentException("Referencia platby má nesprávny formát.", nameof(text));
        }


        /// <summary>
        /// Both the whole-string check and the per-character check are public, so callers can test
        /// input before converting. For example, "1234" passes, while "" or a string with an
        /// embedded newline does not.
        /// </summary>
        public static bool IsValid(string text) =>
             text != null &&
             text.Length >= MinLength && text.Length <= MaxLength &&
             text.All(IsValid);


        public static bool IsValid(char c) => !char.IsControl(c);


        public static implicit operator PaymentCardReference(string value) =>
            value != null ? new PaymentCardReference(value) : null;


        public static implicit operator string(PaymentCardReference paymentCardReference) => paymentCardReference?.Value;


        public override int GetHashCode() => Value.GetHashCode();


        public override bool Equals(object obj) => Equals(obj as PaymentCardReference);


        public bool Equals(PaymentCardReference other) => Equals(this, other);


        public static bool Equals(PaymentCardReference x, PaymentCardReference y)
        {
            if (ReferenceEquals(x, y))
                return true;

            if (x is null || y is null)
                return false;

            return string.Equals(x.Value, y.Value, StringComparison.Ordinal);
        }


        public static bool operator ==(PaymentCardReference x, PaymentCardReference y) => Equals(x, y);


        public static bool operator !=(PaymentCardReference x, PaymentCardReference y) => !Equals(x, y);


        /// <summary>
        /// Cloning builds a new instance from Value, which goes through validation again.
        /// </summary>
        public PaymentCardReference DeepClone() => new PaymentCardReference(Value);
    }
}
