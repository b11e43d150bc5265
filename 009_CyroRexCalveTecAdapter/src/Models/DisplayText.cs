/*
 * Holds a display text of 1 to 20 characters, none of them a control character. The text is passed
 * to the Text base and then checked, and the constructor throws ArgumentException on failure.
 * Implicit conversion maps null to null and sends other strings through the constructor, and
 * equality is ordinal and case-sensitive.
 */
using System;
using System.Linq;


namespace CyroRex.CalveTecAdapter.Models
{
    public sealed class DisplayText : Text
    {
        public const byte MinLength = 1;
        public const byte MaxLength = 20;

        
        public DisplayText(string text)
            : base(text)
        {
            // The check runs after the base constructor has already received the text; an invalid
            // string throws here and no instance is returned.
            Validate(text);
        }


        static void Validate(string text)
        {
            if (!IsValid(text))
                throw new ArgumentException($"Display text has invalid format. Expected length between {MinLength} and {MaxLength} non-control characters. Received: {text?.Length}.", nameof(text));
        }


        public static bool IsValid(string text) =>
            text != null &&
            text.Length >= MinLength && text.Length <= MaxLength &&
            text.All(IsValid);


        public static bool IsValid(char c) => !char.IsControl(c);


        public static implicit operator DisplayText(string value) =>
            value != null ? new DisplayText(value) : null;


        public static implicit operator string(DisplayText value) => value?.Value;


        public override int GetHashCode() => Value.GetHashCode();


        public override bool Equals(object obj) => Equals(obj as DisplayText);


        public bool Equals(DisplayText other) => Equals(this, other);


        public static bool Equals(DisplayText x, DisplayText y)
        {
            if (ReferenceEquals(x, y))
                return true;

            if (x is null || y is null)
                return false;

            return string.Equals(x.Value, y.Value, StringComparison.Ordinal);
        }


        public static bool operator ==(DisplayText x, DisplayText y) => Equals(x, y);


        public static bool operator !=(DisplayText x, DisplayText y) => !Equals(x, y);


        public DisplayText DeepClone() => new DisplayText(Value);
    }
}
