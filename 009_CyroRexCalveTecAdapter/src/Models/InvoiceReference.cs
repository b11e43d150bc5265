/*
 * Holds an invoice reference of 1 to 10 characters with no control characters. The text is handed
 * to the Text base and then validated, and failure throws ArgumentException. The implicit
 * conversion from string turns null into null and routes everything else through the constructor,
 * so an invalid string throws during the conversion. Equality and hashing use the exact text, case
 * included.
 */
using System;
using System.Linq;


namespace CyroRex.CalveTecAdapter.Models
{
    public sealed class InvoiceReference : Text
    {
        public const byte MinLength = 1;
        public const byte MaxLength = 10;


        public InvoiceReference(string text)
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
        /// For example, "INV0000123" has 10 characters and passes. An 11-character string fails,
        /// and so does any text containing a tab or line break.
        /// </summary>
        public static bool IsValid(string text) =>
            text != null &&
            text.Length >= MinLength && text.Length <= MaxLength &&
            text.All(IsValid);


        public static bool IsValid(char c) => !char.IsControl(c);


        public static implicit operator InvoiceReference(string value) => value != null ? new InvoiceReference(value) : null;


        public static implicit operator string(InvoiceReference invoiceReference) => invoiceReference?.Value;


        public override int GetHashCode() => Value.GetHashCode();


        public override bool Equals(object obj) => Equals(obj as InvoiceReference);


        public bool Equals(InvoiceReference other) => Equals(this, other);


        public static bool Equals(InvoiceReference x, InvoiceReference y)
        {
            if (ReferenceEquals(x, y))
                return true;

            if (x is null || y is null)
                return false;

            return string.Equals(x.Value, y.Value, StringComparison.Ordinal);
        }


        public static bool operator ==(InvoiceReference x, InvoiceReference y) => Equals(x, y);


        public static bool operator !=(InvoiceReference x, InvoiceReference y) => !Equals(x, y);


        /// <summary>
        /// Cloning runs validation again on the current text.
        /// </summary>
        public InvoiceReference DeepClone() => new InvoiceReference(Value);
    }
}
