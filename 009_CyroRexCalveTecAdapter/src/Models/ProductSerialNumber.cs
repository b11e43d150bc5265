/*
 * ProductSerialNumber stores a serial number string of 1 to 32 non-control characters, validated
 * once at construction and immutable afterwards. The Text base constructor rejects a null argument
 * with ArgumentNullException, and Validate throws ArgumentException for other invalid input. The
 * implicit conversion from string maps null to null instead of constructing, and the reverse
 * conversion returns null for a null instance. Equals, == and != as declared here compare Value
 * ordinally, and DeepClone makes an independent instance by re-running the constructor.
 */
using System;
using System.Linq;
using System.Diagnostics;

namespace CyroRex.CalveTecAdapter.Models
{
    /// <summary>
    /// Represents a product serial number identifier.
    /// </summary>
    [DebuggerDisplay("Value = {Value,nq}")]
    public sealed class ProductSerialNumber : Text
    {
        public const byte MinLength = 1;
        public const byte MaxLength = 32;

        public ProductSerialNumber(string text)
            : base(text)
        {
            Validate(text);
        }

        static void Validate(string text)
        {
            if (!IsValid(text)) throw new ArgumentException("Sériové číslo tovaru má nesprávny formát.", nameof(text));
        }

        public static bool IsValid(string text) => text != null && text.Length >= MinLength && text.Length <= MaxLength && text.All(IsValid);

        public static bool IsValid(char c) => !char.IsControl(c);

        public static implicit operator ProductSerialNumber(string value) => value != null ? new ProductSerialNumber(value) : default(ProductSerialNumber);
        public static implicit operator string(ProductSerialNumber value) => value?.Value;

        public override int GetHashCode() => Value.GetHashCode();
        /// <summary>
        /// A null argument, or an object of another type, becomes null through the as cast and
        /// compares unequal.
        /// </summary>
        public override bool Equals(object obj) => Equals(obj as ProductSerialNumber);

        [DebuggerStepThrough]
        public bool Equals(ProductSerialNumber other) => Equals(this, other);
        [DebuggerStepThrough]
        public static bool Equals(ProductSerialNumber x, ProductSerialNumber y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x is null || y is null) return false;

            return string.Equals(x.Value, y.Value, StringComparison.Ordinal);
        }
        [DebuggerStepThrough]
        public static bool operator ==(ProductSerialNumber x, ProductSerialNumber y) => Equals(x, y);
        [DebuggerStepThrough]
        public static bool operator !=(ProductSerialNumber x, ProductSerialNumber y) => !Equals(x, y);

        public ProductSerialNumber DeepClone() => new ProductSerialNumber(Value);
    }
}
