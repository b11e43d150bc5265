/*
 * Holds a payment reference of 1 to 40 characters with no control characters. The text is given to
 * the Text base and then validated, and failure throws ArgumentException. Implicit conversion maps
 * null to null and sends other strings through the constructor, so invalid text throws during the
 * conversion. Equality is ordinal and case-sensitive, and the hash comes from the text.
 */
using System;
using System.Linq;


namespace CyroRex.CalveTecAdapter.Models
{
    public sealed class PaymentReference : Text
    {
        public const byte MinLength = 1;
        public const byte MaxLength = 40;


        public PaymentReference(string text)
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
        /// A 25-character string passes this 40-character limit, though it would fail the
        /// 10-character limit of the invoice and card reference types.
        /// </summary>
        public static bool IsValid(string text) =>
             text != null &&
             text.Length >= MinLength && text.Length <= MaxLength &&
             text.All(IsValid);


        public static bool IsValid(char c) => !char.IsControl(c);


        public static implicit operator PaymentReference(string value) => value != null ? new PaymentReference(value) : null;


        public static implicit operator string(PaymentReference paymentReference) => paymentReference?.Value;


        public override int GetHashCode() => Value.GetHashCode();


        public override bool Equals(object obj) => Equals(obj as PaymentReference);


        public bool Equals(PaymentReference other) => Equals(this, other);


        public static bool Equals(PaymentReference x, PaymentReference y)
        {
            if (ReferenceEquals(x, y))
                return true;

            if (x is null || y is null)
                return false;

            return string.Equals(x.Value, y.Value, StringComparison.Ordinal);
        }


        public static bool operator ==(PaymentReference x, PaymentReference y) => Equals(x, y);


        public static bool operator !=(PaymentReference x, PaymentReference y) => !Equals(x, y);


        /// <summary>
        /// Cloning runs validation again on the current text.
        /// </summary>
        public PaymentReference DeepClone() => new PaymentReference(Value);
    }
}
