/*
 * ReceiptText builds its stored value by prefixing the caller's text with formatting markers:
 * always %N, then %W for DoubleWidth and %H for DoubleHeight, in that order. ApplyOptions computes
 * this prefix before the base Text constructor stores the result. Validate then checks only the
 * caller's original text, which may contain carriage returns and line feeds but no other control
 * characters, and IsValid sets no length limit. Equality compares the prefixed Value ordinally, so
 * the same text with different options compares unequal.
 */
using System;
using System.Linq;
using System.Diagnostics;

namespace CyroRex.CalveTecAdapter.Models
{
    /// <summary>
    /// Represents free text on receipt.
    /// </summary>
    [DebuggerDisplay("Value = {Value,nq}")]
    public sealed class ReceiptText : Text
    {
        public const int CharsPerLine = 40;

        public ReceiptText(string text, ReceiptTextOptions options = ReceiptTextOptions.None)
            : base(ApplyOptions(text, options))
        {
            Validate(text);
        }

        static string ApplyOptions(string text, ReceiptTextOptions options)
        {
            if (text is null) throw new ArgumentNullException(nameof(text));

            string result = "%N";

            if (options.HasFlag(ReceiptTextOptions.DoubleWidth)) result += "%W";
            if (options.HasFlag(ReceiptTextOptions.DoubleHeight)) result += "%H";

            return result + text;
        }

        static void Validate(string text)
        {
            if (!IsValid(text)) throw new ArgumentException("Nepovolený formát.");
        }

        public static bool IsValid(string text) => text != null && text.All(IsValid);
        public static bool IsValid(char c) => !char.IsControl(c) || c == '\r' || c =='\n';

        public static implicit operator ReceiptText(string value) => value != null ? new ReceiptText(value, ReceiptTextOptions.None) : default(ReceiptText);
        public static implicit operator string(ReceiptText text) => text?.Value;

        public override int GetHashCode() => Value?.GetHashCode() ?? 0;
        public override bool Equals(object obj) => Equals(obj as ReceiptText);

        [DebuggerStepThrough]
        public bool Equals(ReceiptText other) => Equals(this, other);

        [DebuggerStepThrough]
        public static bool Equals(ReceiptText x, ReceiptText y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x is null || y is null) return false;

            return string.Equals(x.Value, y.Value, StringComparison.Ordinal);
        }

        /// <summary>
        /// Only the two-character %N is stripped and then re-added, so any %W or %H survives:
        /// "%N%W%HHi" becomes "%W%HHi" and then "%N%W%HHi" again.
        /// </summary>
        internal ReceiptText DeepClone() => new ReceiptText(Value.Substring("%N".Length), ReceiptTextOptions.None);
    }
}
