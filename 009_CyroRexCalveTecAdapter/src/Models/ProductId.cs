/*
 * ProductId holds a product code string that is 1 to 14 characters long and free of control
 * characters such as tab or newline. Construction goes through Text first, which stores the value
 * and rejects null. Validate then throws ArgumentException for any other breach. The implicit
 * conversion from string maps null to a null reference instead of throwing, while non-null text is
 * validated. Equality and hashing use ordinal comparison of Value, so a difference in case makes
 * two codes unequal.
 */
using System;
using System.Linq;
using System.Diagnostics;

namespace CyroRex.CalveTecAdapter.Models
{
    /// <summary>
    /// Represents a product external identifier.
    /// </summary>
    [DebuggerDisplay("Value = {Value,nq}")]
    public sealed class ProductId : Text
    {
        public const byte MinLength = 1;
        public const byte MaxLength = 14;

        public ProductId(string text)
            : base(text)
        {
            Validate(text);
        }

        static void Validate(string text)
        {
            if (!IsValid(text)) throw new ArgumentException("Kód tovaru má nesprávny formát.", nameof(text));
        }

        public static bool IsValid(string text) => text != null && text.Length >= MinLength && text.Length <= MaxLength && text.All(IsValid);

        public static bool IsValid(char c) => !char.IsControl(c);

        public static implicit operator ProductId(string value) => value != null ? new ProductId(value) : default(ProductId);
        public static implicit operator string(ProductId value) => value?.Value;

        public override int GetHashCode() => Value.GetHashCode();
        public override bool Equals(object obj) => Equals(obj as ProductId);

        [DebuggerStepThrough]
        public bool Equals(ProductId other) => Equals(this, other);
        [DebuggerStepThrough]
        public static bool Equals(ProductId x, ProductId y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x is null || y is null) return false;

            return string.Equals(x.Value, y.Value, StringComparison.Ordinal);
        }
        [DebuggerStepThrough]
        public static bool operator ==(ProductId x, ProductId y) => Equals(x, y);
        [DebuggerStepThrough]
        public static bool operator !=(ProductId x, ProductId y) => !Equals(x, y);

        /// <summary>
        /// Building the copy through the constructor re-runs validation on it.
        /// </summary>
        public ProductId DeepClone() => new ProductId(Value);
    }
}
