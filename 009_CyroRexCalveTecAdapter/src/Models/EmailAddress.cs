/*
 * Holds an email address of 3 to 60 characters that must also match a case-insensitive pattern,
 * checked after the Text base receives it; failure throws ArgumentException. Implicit conversion
 * maps null to null. Equality is ordinal and case-sensitive even though the pattern match ignores
 * case.
 */
using System;
using System.Text.RegularExpressions;


namespace CyroRex.CalveTecAdapter.Models
{
    public sealed class EmailAddress : Text
    {
        public const byte MinLength = 3;
        public const byte MaxLength = 60;

        const string pattern =
@"^(?!\.)(""([^""\r\\]|\\[""\r\\])*""|([-a-z0-9!#$%&'*+/=?^_`{|}~]|(?<!\.)\.)*)(?<!\.)@[a-z0-9][\w\.-]*[a-z0-9]\.[a-z][a-z\.]*[a-z]$";


        public EmailAddress(string text)
            : base(text)
        {
            Validate(text);
        }


        static void Validate(string text)
        {
            if (!IsValid(text))
                throw new ArgumentException("Emailová adresa má nesprávny formát.", nameof(text));
        }


        /// <summary>
        /// A new Regex is built from the pattern on every call.
        /// </summary>
        public static bool IsValid(string text) =>
            text != null &&
            text.Length >= MinLength && text.Length <= MaxLength &&
            new Regex(pattern, RegexOptions.IgnoreCase).IsMatch(text);


        public static implicit operator EmailAddress(string value) => value != null ? new EmailAddress(value) : null;


        public static implicit operator string(EmailAddress name) => name?.Value;


        public override int GetHashCode() => Value.GetHashCode();


        public override bool Equals(object obj) => Equals(obj as EmailAddress);


        public bool Equals(EmailAddress other) => Equals(this, other);


        public static bool Equals(EmailAddress x, EmailAddress y)
        {
            if (ReferenceEquals(x, y))
                return true;

            if (x is null || y is null)
                return false;

            return string.Equals(x.Value, y.Value, StringComparison.Ordinal);
        }


        public static bool operator ==(EmailAddress x, EmailAddress y) => Equals(x, y);


        public static bool operator !=(EmailAddress x, EmailAddress y) => !Equals(x, y);


        public EmailAddress DeepClone() => new EmailAddress(Value);
    }
}
