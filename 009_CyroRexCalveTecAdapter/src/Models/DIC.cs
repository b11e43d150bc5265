/*
 * Wraps a ten-digit identifier in an immutable class that cannot hold a malformed value. Every way
 * of building one goes through the constructor, which rejects null and anything the anchored regex
 * does not match. This includes the implicit conversion from string and DeepClone. Equality,
 * ordering and hashing all work on the stored string. Both conversions, to and from string, pass
 * null through unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace CyroRex.CalveTecAdapter.Models
{
    public sealed class DIC : IEquatable<DIC>, IComparable<DIC>, ICloneable, IEnumerable<char>
    {
        public const byte MinLength = 10;
        public const byte MaxLength = 10;

        internal const string Format = "[0-9]{10}";
        static readonly string RegexFormat = "^[0-9]{10}$";

        readonly string value;

        public DIC(string value)
        {
            // Null is rejected here so callers get ArgumentNullException rather than the
            // ArgumentException that Validate would raise.
            if (value == null) throw new ArgumentNullException(nameof(value));
            Validate(value);
            this.value = value;
        }

        public int Length { get { return this.value.Length; } }

        public static bool IsValid(string value)
        {
            // Exactly ten characters from 0 to 9 are required: "0123456789" passes, while
            // "012345678" (nine characters) and "01234567AB" fail.
            return value != null && Regex.IsMatch(value, RegexFormat);
        }

        static void Validate(string value)
        {
            if (!IsValid(value)) throw new ArgumentException("DIČ má nesprávny formát.", nameof(value));
        }

        public static implicit operator DIC(string value)
        {
            // A null string converts to a null DIC instead of throwing; any other invalid string
            // throws from the constructor.
            if (value == null)
                return null;
            return new DIC(value);
        }

        public static implicit operator string(DIC dic) { return dic?.value; }

        public override int GetHashCode()
        {
            return this.value.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return obj is DIC && this.Equals(obj as DIC);
        }

        public bool Equals(DIC other) { return DIC.Equals(this, other); }

        public static bool Equals(DIC x, DIC y)
        {
            if (object.ReferenceEquals(x, y))
                return true;

            if ((object)x == null || (object)y == null)
                return false;

            return string.Equals(x.value, y.value, StringComparison.OrdinalIgnoreCase);
        }

        public static bool operator ==(DIC x, DIC y) { return DIC.Equals(x, y); }
        public static bool operator !=(DIC x, DIC y) { return !DIC.Equals(x, y); }

        public int CompareTo(DIC other)
        {
            // A null other sorts before every instance.
            if ((object)other == null)
                return 1;
            return string.Compare(this.value, other.value, StringComparison.OrdinalIgnoreCase);
        }

        public override string ToString() { return this.value; }

        public DIC DeepClone() { return new DIC(this.value); }
        object ICloneable.Clone() { return this.DeepClone(); }

        public IEnumerator<char> GetEnumerator() { return this.value.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return this.GetEnumerator(); }
    }
}
