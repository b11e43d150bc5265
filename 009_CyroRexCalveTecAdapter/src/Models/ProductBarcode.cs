/*
 * ProductBarcode wraps a string of 1 to 20 characters with no control characters and rejects
 * anything else with an ArgumentException. The base Text constructor stores the string first and
 * throws ArgumentNullException on null, so Validate only sees non-null input when called from the
 * constructor. The static IsValid overloads let callers test a string or a character without
 * constructing. The Equals overloads, hashing and the == and != operators declared here compare
 * Value ordinally, and DeepClone builds a new instance through the same validation.
 */
using System;
using System.Linq;
using System.Diagnostics;

namespace CyroRex.CalveTecAdapter.Models
{
    /// <summary>
    /// Represents a product barcode identifier.
    /// </summary>
    [DebuggerDisplay("Value = {Value,nq}")]
    public sealed class ProductBarcode : Text
    {
        public const byte MinLength = 1;
        public const byte MaxLength = 20;

        public ProductBarcode(string text)
            : base(text)
        {
            Validate(text);
        }

        static void Validate(string text)
        {
            if (!IsValid(text)) throw new ArgumentException("Čiarový kód tovaru má nesprávny formát.", nameof(text));
        }

        /// <summary>
        /// Length counts UTF-16 code units, so a character outside the Basic Multilingual Plane
        /// uses two of the 20.
        /// </summary>
        public static bool IsValid(string text) => text != null && text.Length >= MinLength && text.Length <= MaxLength && text.All(IsValid);

        public static bool IsValid(char c) => !char.IsControl(c);

        public static implicit operator ProductBarcode(string value) => value != null ? new ProductBarcode(value) : default(ProductBarcode);
        public static implicit operator string(ProductBarcode value) => value?.Value;

        public override int GetHashCode() => Value.GetHashCode();
        public override bool Equals(object obj) => Equals(obj as ProductBarcode);

        [DebuggerStepThrough]
        public bool Equals(ProductBarcode other) => Equals(this, other);
        [DebuggerStepThrough]
        public static bool Equals(ProductBarcode x, ProductBarcode y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x is null || y is null) return false;

            return string.Equals(x.Value, y.Value, StringComparison.Ordinal);
        }
        [DebuggerStepThrough]
        public static bool operator ==(ProductBarcode x, ProductBarcode y) => Equals(x, y);
        [DebuggerStepThrough]
        public static bool operator !=(ProductBarcode x, ProductBarcode y) => !Equals(x, y);

        public ProductBarcode DeepClone() => new ProductBarcode(Value);
    }
}
