// Stand-in for the product's CyroRex.mPOS.Core.Models.Primitives.ReceiptText: a text printed on a receipt.
using System;

namespace CyroRex.mPOS.Core.Models.Primitives
{
    public sealed class ReceiptText : IEquatable<ReceiptText>
    {
        public ReceiptText(string value)
        {
            Value = value;
        }

        public string Value { get; }

        /// <summary>No text gives no receipt text.</summary>
        public static explicit operator ReceiptText(string value) => value == null ? null : new ReceiptText(value);

        public static explicit operator string(ReceiptText text) => text?.Value;

        public bool Equals(ReceiptText other) => other != null && Value == other.Value;

        public override bool Equals(object obj) => Equals(obj as ReceiptText);

        public override int GetHashCode() => (Value ?? string.Empty).GetHashCode();

        public override string ToString() => Value ?? string.Empty;
    }
}
