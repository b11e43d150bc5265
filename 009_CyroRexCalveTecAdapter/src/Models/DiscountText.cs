/*
 * Holds a discount description that cannot be built from null, empty or over-long text, or from
 * text containing control characters. The base Text constructor runs first, then the local check.
 * The implicit conversion maps null to null and otherwise goes through the same constructor.
 */
using System;
using System.Linq;

namespace CyroRex.CalveTecAdapter.Models
{
    public sealed class DiscountText : Text
    {
        public const byte MinLength = 1;
        public const byte MaxLength = 60;

        public DiscountText(string text)
            : base(text)
        {
            Validate(text);
        }

        static void Validate(string text)
        {
            if (!IsValid(text)) throw new ArgumentException("Text zľavy má nesprávny formát.", nameof(text));
        }

        public static bool IsValid(string text)
        {
            // Length is counted in UTF-16 code units, spaces included, so at most 60 are allowed.
            // For example, "Zľava 10 %" passes, while "a\tb" fails because tab is a control
            // character.
            return text != null
                && text.Length >= MinLength
                && text.Length <= MaxLength
                && text.All(IsValid);
        }

        public static bool IsValid(char c)
        {
            return !char.IsControl(c);
        }

        public static implicit operator DiscountText(string value)
        {
            if (value == null)
                return null;
            return new DiscountText(value);
        }

        public static implicit operator string(DiscountText name)
        {
            return name?.Value;
        }

        public override int GetHashCode() { return this.Value.GetHashCode(); }
        /// <summary>
        /// Any object that is not a DiscountText becomes null through the cast and so compares
        /// unequal.
        /// </summary>
        public override bool Equals(object obj) { return this.Equals(obj as DiscountText); }
        public bool Equals(DiscountText other) { return DiscountText.Equals(this, other); }
        public static bool Equals(DiscountText x, DiscountText y)
        {
            if (object.ReferenceEquals(x, y)) return true;
            if ((object)x == null || (object)y == null) return false;
            // Comparison is ordinal and case-sensitive, so "Akcia" and "akcia" are different
            // texts.
            return string.Equals(x.Value, y.Value, StringComparison.Ordinal);
        }

        public static bool operator ==(DiscountText x, DiscountText y) { return DiscountText.Equals(x, y); }
        public static bool operator !=(DiscountText x, DiscountText y) { return !DiscountText.Equals(x, y); }
        public DiscountText DeepClone() { return new DiscountText(this.Value); }
    }
}
