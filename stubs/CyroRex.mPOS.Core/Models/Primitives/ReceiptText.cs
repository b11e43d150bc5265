// Stand-in for the product's CyroRex.mPOS.Core.Models.Primitives.ReceiptText: a text printed on a receipt.
using System;
using Newtonsoft.Json;

namespace CyroRex.mPOS.Core.Models.Primitives
{
    public struct ReceiptText : IEquatable<ReceiptText>
    {
        [JsonConstructor]
        public ReceiptText(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public static explicit operator ReceiptText(string value) => new ReceiptText(value);

        public static explicit operator string(ReceiptText text) => text.Value;

        public bool Equals(ReceiptText other) => Value == other.Value;

        public override bool Equals(object obj) => obj is ReceiptText other && Equals(other);

        public override int GetHashCode() => (Value ?? string.Empty).GetHashCode();

        public override string ToString() => Value ?? string.Empty;
    }
}
