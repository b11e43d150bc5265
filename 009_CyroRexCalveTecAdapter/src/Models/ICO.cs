/*
 * Holds an identifier of 8 or 12 digits; 6-digit input is also accepted and padded with two
 * leading zeros, so "123456" is stored as "00123456". The constructor rejects null, then
 * validates, then stores the normalized form. Normalize is public for callers that only need the
 * padded string. Equality and ordering ignore case, which for digit-only values gives the same
 * result as ordinal comparison.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;


namespace CyroRex.CalveTecAdapter.Models
{
    [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Must use proper alias")]
    public sealed class ICO : IEquatable<ICO>, IComparable<ICO>, ICloneable, IEnumerable<char>
    {
        readonly string value;
        public const int MinLength = 8;
        public const int MaxLength = 12;


        public ICO(string value)
        {
            if (value is null)
                throw new ArgumentNullException(nameof(value));

            Validate(value);

            this.value = Normalize(value);
        }


        public int Length => value.Length;


        public static bool IsValid(string value)
        {
            // Any other length, such as 7 or 10 digits, or any non-digit character gives false.
            return IsValidRegularFormat(value) || IsValidShortFormat(value);
        }


        static bool IsValidShortFormat(string value)
        {
            return value != null && Regex.IsMatch(value, "^[0-9]{6}$");
        }


        static bool IsValidRegularFormat(string value)
        {
            return value != null && Regex.IsMatch(value, "^(?:[0-9]{8}|[0-9]{12})$");
        }


        void Validate(string value)
        {
            // Padding only the local copy lets a 6-digit input pass the 8-digit check; the
            // caller's string is untouched, and the constructor pads it again through Normalize.
            if (IsValidShortFormat(value))
                value = "00" + value;

            if (!IsValidRegularFormat(value))
                throw new ArgumentException("IČO má nesprávny formát.", nameof(value));
        }


        public static string Normalize(string value)
        {
            if (value is null)
                throw new ArgumentNullException(nameof(value));

            // The regular format is tried first and returned as is, so an 8- or 12-digit value is
            // never padded.
            if (IsValidRegularFormat(value))
                return value;

            if (IsValidShortFormat(value))
                return "00" + value;

            throw new ArgumentException("IČO má nesprávny formát.", nameof(value));
        }


        public static implicit operator ICO(string value) => value != null ? new ICO(value) : null;


        public static implicit operator string(ICO ico) => ico?.value;


        public override int GetHashCode() => value.GetHashCode();


        public override bool Equals(object obj) => Equals(obj as ICO);


        public bool Equals(ICO other) => Equals(this, other);


        public static bool Equals(ICO x, ICO y)
        {
            if (ReferenceEquals(x, y))
                return true;

            if (x is null || y is null)
                return false;

            return string.Equals(x.value, y.value, StringComparison.OrdinalIgnoreCase);
        }


        public static bool operator ==(ICO x, ICO y) => Equals(x, y);


        public static bool operator !=(ICO x, ICO y) => !Equals(x, y);


        public int CompareTo(ICO other)
        {
            // Null sorts before every instance.
            if (other == null)
                return 1;

            return string.Compare(value, other.value, StringComparison.OrdinalIgnoreCase);
        }


        public override string ToString() => value;


        public IEnumerator<char> GetEnumerator() => value.GetEnumerator();


        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();


        /// <summary>
        /// Cloning passes the stored, already normalized value back through the constructor, which
        /// accepts it unchanged.
        /// </summary>
        public ICO DeepClone() => new ICO(value);


        object ICloneable.Clone() => DeepClone();
    }
}
