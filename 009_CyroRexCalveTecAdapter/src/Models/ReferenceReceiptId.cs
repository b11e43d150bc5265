/*
 * ReferenceReceiptId wraps a receipt reference string of 1 to 44 characters with no control
 * characters, validated at construction and immutable afterwards. Text's constructor runs first
 * and throws ArgumentNullException on null. Validate then throws ArgumentException for empty,
 * overlong or control-bearing input. The static IsValid methods apply these rules without
 * constructing. The implicit conversions pass null through unchanged in both directions, and
 * equality, hashing and the declared operators compare Value ordinally and case-sensitively.
 */
using System;
using System.Linq;
using System.Diagnostics;

namespace CyroRex.CalveTecAdapter.Models
{
    /// <summary>
    /// Represents a reference identifier to the receipt that is issued.
    /// </summary>
    [DebuggerDisplay("Value = {Value,nq}")]
    public sealed class ReferenceReceiptId : Text
    {
        public const byte MinLength = 1;
        public const byte MaxLength = 44;

        public ReferenceReceiptId(string text)
            : base(text)
        {
            Validate(text);
        }

        static void Validate(string text)
        {
            if (!IsValid(text)) throw new ArgumentException("Referencia dokladu má nesprávny formát.", nameof(text));
        }

        public static bool IsValid(string text) => text != null && text.Length >= MinLength && text.Length <= MaxLength && text.All(IsValid);

        public static bool IsValid(char c) => !char.IsControl(c);

        public static implicit operator ReferenceReceiptId(string value) => value != null ? new ReferenceReceiptId(value) : default(ReferenceReceiptId);
        public static implicit operator string(ReferenceReceiptId value) => value?.Value;

        /// <summary>
        /// The hash is the string's own hash of Value, so values that are equal under the ordinal
        /// Equals here share a hash.
        /// </summary>
        public override int GetHashCode() => Value.GetHashCode();
        public override bool Equals(object obj) => Equals(obj as ReferenceReceiptId);

        [DebuggerStepThrough]
        public bool Equals(ReferenceReceiptId other) => Equals(this, other);
        [DebuggerStepThrough]
        public static bool Equals(ReferenceReceiptId x, ReferenceReceiptId y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x is null || y is null) return false;

            return string.Equals(x.Value, y.Value, StringComparison.Ordinal);
        }
        [DebuggerStepThrough]
        public static bool operator ==(ReferenceReceiptId x, ReferenceReceiptId y) => Equals(x, y);
        [DebuggerStepThrough]
        public static bool operator !=(ReferenceReceiptId x, ReferenceReceiptId y) => !Equals(x, y);

        public ReferenceReceiptId DeepClone() => new ReferenceReceiptId(Value);
    }
}
