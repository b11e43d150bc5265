/*
 * ReceiptExternalNumber is an immutable Text holding an external receipt number of 1 to 32
 * characters with no control characters. Construction first lets Text store the string, which
 * throws ArgumentNullException on null. Validate then throws ArgumentException for an empty,
 * overlong or control-bearing value. The static IsValid overloads apply the same rules so input
 * can be checked before construction. Equality, hashing and the == and != operators declared in
 * this class compare Value ordinally, and DeepClone re-validates while copying.
 */
using System;
using System.Linq;
using System.Diagnostics;

namespace CyroRex.CalveTecAdapter.Models
{
    /// <summary>
    /// Represents a receipt external number.
    /// </summary>
    [DebuggerDisplay("Value = {Value,nq}")]
    public sealed class ReceiptExternalNumber : Text
    {
        public const byte MinLength = 1;
        public const byte MaxLength = 32;

        public ReceiptExternalNumber(string text)
            : base(text)
        {
            Validate(text);
        }

        static void Validate(string text)
        {
            if (!IsValid(text)) throw new ArgumentException("Externé číslo dokladu má nesprávny formát.", nameof(text));
        }

        /// <summary>
        /// The All check runs last, so a null or overlong string is rejected without scanning its
        /// characters.
        /// </summary>
        public static bool IsValid(string text) => text != null && text.Length >= MinLength && text.Length <= MaxLength && text.All(IsValid);

        public static bool IsValid(char c) => !char.IsControl(c);

        public static implicit operator ReceiptExternalNumber(string value) => value != null ? new ReceiptExternalNumber(value) : default(ReceiptExternalNumber);
        public static implicit operator string(ReceiptExternalNumber name) => name?.Value;

        public override int GetHashCode() => Value.GetHashCode();
        public override bool Equals(object obj) => Equals(obj as ReceiptExternalNumber);

        [DebuggerStepThrough]
        public bool Equals(ReceiptExternalNumber other) => Equals(this, other);

        [DebuggerStepThrough]
        public static bool Equals(ReceiptExternalNumber x, ReceiptExternalNumber y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x is null || y is null) return false;

            return string.Equals(x.Value, y.Value, StringComparison.Ordinal);
        }

        [DebuggerStepThrough]
        public static bool operator ==(ReceiptExternalNumber x, ReceiptExternalNumber y) => Equals(x, y);

        [DebuggerStepThrough]
        public static bool operator !=(ReceiptExternalNumber x, ReceiptExternalNumber y) => !Equals(x, y);

        public ReceiptExternalNumber DeepClone() => new ReceiptExternalNumber(Value);
    }
}
