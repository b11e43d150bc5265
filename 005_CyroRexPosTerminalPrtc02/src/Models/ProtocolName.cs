/*
 * Holds an immutable string of exactly four characters of any kind, with one predefined instance
 * for "PRTC". The constructor and the implicit conversion from string share the same null and
 * length checks. Equality, hashing and ordering use the text with ordinal comparison. Every
 * conversion back to text returns the four characters unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace CyroRex.PosTerminal.Prtc02.Models
{
    /// <summary>
    /// Gets or sets fixed length alphanumeric datafield of four symbols. CyroRex customization: always set to "PRTC".
    /// </summary>
    internal sealed class ProtocolName : IEquatable<ProtocolName>, IComparable<ProtocolName>, IEnumerable<char>
    {
        /// <summary>
        /// Exact length every instance must have; IsValid accepts no shorter or longer text.
        /// </summary>
        public const byte Length = 4;

        /// <summary>
        /// Created through the validating constructor. It compares equal to any other instance
        /// built from "PRTC" because equality is by value, not by reference.
        /// </summary>
        public static readonly ProtocolName PRTC = new ProtocolName("PRTC");

        private readonly string value;

        public ProtocolName(string value)
        {
            // Null throws ArgumentNullException before the length check can report it as
            // ArgumentException.
            if (value is null) throw new ArgumentNullException(nameof(value));

            Validate(value);
            this.value = value;
        }

        public static bool IsValid(string value)
        {
            // Only the length is checked, so "prtc" or "ABCD" are accepted as well.
            return value != null && value.Length == Length;
        }

        private static void Validate(string value)
        {
            if (!IsValid(value))
            {
                throw new ArgumentException($"Protocol name must be {Length} characters long.", nameof(value));
            }
        }

        /// <summary>
        /// Routes through the constructor, so "PRT" or null throws instead of converting.
        /// </summary>
        public static implicit operator ProtocolName(string value)
        {
            return new ProtocolName(value);
        }

        public static implicit operator string(ProtocolName protocolName)
        {
            // Returns the stored text; a null reference here throws NullReferenceException.
            return protocolName.value;
        }

        #region IEquatable members

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return obj is ProtocolName right && Equals(right);
        }

        public bool Equals(ProtocolName other)
        {
            return Equals(this, other);
        }

        public static bool Equals(ProtocolName x, ProtocolName y)
        {
            // Two identical references, including two nulls, are equal; one null against an
            // instance is unequal.
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (x is null || y is null)
            {
                return false;
            }

            // Ordinal comparison, so "PRTC" and "prtc" are different names.
            return String.Equals(x.value, y.value, StringComparison.Ordinal);
        }

        public static bool operator ==(ProtocolName x, ProtocolName y)
        {
            return Equals(x, y);
        }

        public static bool operator !=(ProtocolName x, ProtocolName y)
        {
            return !Equals(x, y);
        }

        #endregion

        #region IComparable members

        public int CompareTo(ProtocolName other)
        {
            // A null argument sorts before every instance.
            if (other is null) return 1;
            return string.Compare(value, other.value, StringComparison.Ordinal);
        }

        #endregion

        #region IFormattable members

        public override string ToString()
        {
            return value.ToString();
        }

        public string ToString(IFormatProvider formatProvider)
        {
            return value.ToString(formatProvider);
        }

        #endregion

        #region IEnumerable members

        public IEnumerator<char> GetEnumerator()
        {
            return value.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
