/*
 * ReceiptItemName is the name of a receipt line item, limited to 1 to 42 characters with no
 * control characters and immutable after construction. The Text base constructor rejects null, and
 * Validate rejects any other invalid value with ArgumentException. The implicit conversion from
 * string returns null for null input rather than throwing. Equality and hashing are ordinal on
 * Value through the overloads declared here.
 */
using System;
using System.Linq;
using System.Diagnostics;

namespace CyroRex.CalveTecAdapter.Models
{
    /// <summary>
    /// Represents a receipt item name.
    /// </summary>
    [DebuggerDisplay("Value = {Value,nq}")]
    public sealed class ReceiptItemName : Text
    {
        public const byte MinLength = 1;
        public const byte MaxLength = 42;

        public ReceiptItemName(string text)
            : base(text)
        {
            Validate(text);
        }

        static void Validate(string text)
        {
            if (!IsValid(text)) throw new ArgumentException("Názov tovaru má nesprávny formát.", nameof(text));
        }

        public static bool IsValid(string text) => text != null && text.Length >= MinLength && text.Length <= MaxLength && text.All(IsValid);

        /// <summary>
        /// Any control character, including tab, carriage return and line feed, invalidates the
        /// whole name, so a multi-line name cannot be stored.
        /// </summary>
        public static bool IsValid(char c) => !char.IsControl(c);

        public static implicit operator ReceiptItemName(string value) => value != null ? new ReceiptItemName(value) : default(ReceiptItemName);
        public static implicit operator string(ReceiptItemName name) => name?.Value;

        public override int GetHashCode() => Value.GetHashCode();
        public override bool Equals(object obj) => Equals(obj as ReceiptItemName);

        [DebuggerStepThrough]
        public bool Equals(ReceiptItemName other) => Equals(this, other);

        [DebuggerStepThrough]
        public static bool Equals(ReceiptItemName x, ReceiptItemName y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x is null || y is null) return false;

            return string.Equals(x.Value, y.Value, StringComparison.Ordinal);
        }

        [DebuggerStepThrough]
        public static bool operator ==(ReceiptItemName x, ReceiptItemName y) => Equals(x, y);

        [DebuggerStepThrough]
        public static bool operator !=(ReceiptItemName x, ReceiptItemName y) => !Equals(x, y);

        /// <summary>
        /// The copy goes through the constructor, so it obeys the same length and character rules.
        /// </summary>
        public ReceiptItemName DeepClone() => new ReceiptItemName(Value);
    }
}
