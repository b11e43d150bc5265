/*
 * Holds a session identifier of 1 to 8 characters as an immutable, validated value visible only
 * inside the assembly. Every path that creates an instance, the constructor or the implicit
 * conversion from string, runs the length check. As a result, a non-null SessionId never wraps an
 * empty or longer string. Comparison, equality and hashing all apply ordinal rules to that string,
 * and the type converts back to string implicitly.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace CyroRex.BrariVo.Models
{
    internal sealed class SessionId : IEquatable<SessionId>, IComparable<SessionId>, IEnumerable<char>
    {
        public const byte MinLength = 1;
        public const byte MaxLength = 8;

        private readonly string value;

        /// <summary>
        /// A 9-character string such as "ABCDEFGHI" throws ArgumentException, and null throws
        /// ArgumentNullException.
        /// </summary>
        public SessionId(string value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));

            Validate(value);

            this.value = value;
        }

        public int Length => value.Length;

        public static bool IsValid(string value)
        {
            return value != null && value.Length >= MinLength && value.Length <= MaxLength;
        }

        private static void Validate(string value)
        {
            if (!IsValid(value))
                throw new ArgumentException($"Session ID must be from {MinLength} up to {MaxLength} characters long.", nameof(value));
        }

        /// <summary>
        /// Null passes through as null, so optional identifiers convert without a check. Invalid
        /// lengths still throw.
        /// </summary>
        public static implicit operator SessionId(string value)
        {
            return value == null ? null : new SessionId(value);
        }

        public static implicit operator string(SessionId id)
        {
            return id == null ? null : id.value;
        }

        /// <summary>
        /// Uses the string hash, which agrees with the ordinal Equals because equal strings hash
        /// the same.
        /// </summary>
        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var that = obj as SessionId;
            return Equals(that);
        }

        public bool Equals(SessionId other)
        {
            return Equals(this, other);
        }

        /// <summary>
        /// Two null references are equal, while one null and one instance are not.
        /// </summary>
        public static bool Equals(SessionId x, SessionId y)
        {
            if (ReferenceEquals(x, y))
                return true;
            if (x is null || y is null)
                return false;

            return string.Equals(x.value, y.value, StringComparison.Ordinal);
        }

        public static bool operator ==(SessionId x, SessionId y)
        {
            return Equals(x, y);
        }

        public static bool operator !=(SessionId x, SessionId y)
        {
            return !Equals(x, y);
        }

        /// <summary>
        /// A null argument sorts before any instance. Otherwise ordinal order applies, so "Z" &lt;
        /// "a".
        /// </summary>
        public int CompareTo(SessionId other)
        {
            return other is null ? 1 : string.Compare(value, other.value, StringComparison.Ordinal);
        }

        public override string ToString()
        {
            return value;
        }

        public string ToString(IFormatProvider formatProvider)
        {
            return value.ToString(formatProvider);
        }

        public IEnumerator<char> GetEnumerator()
        {
            return value.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
