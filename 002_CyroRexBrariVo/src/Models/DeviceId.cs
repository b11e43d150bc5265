/*
 * Wraps a device identifier string of 1 to 16 characters in an immutable, validated type. The
 * constructor and the implicit conversion from string both run the length check, so any DeviceId
 * instance holds a non-null string within those bounds. Equality, ordering and hashing all use
 * ordinal rules on that string. The type converts back to string implicitly and can be enumerated
 * character by character.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace CyroRex.BrariVo.Models
{
    public sealed class DeviceId : IEquatable<DeviceId>, IComparable<DeviceId>, IEnumerable<char>
    {
        public const byte MinLength = 1;
        public const byte MaxLength = 16;

        private readonly string value;

        /// <summary>
        /// Throws ArgumentNullException for null and ArgumentException for an empty string or one
        /// over 16 characters, such as a 17-character string.
        /// </summary>
        public DeviceId(string value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));

            Validate(value);

            this.value = value;
        }

        public int Length => value.Length;

        /// <summary>
        /// Returns false instead of throwing, so callers can check input before constructing.
        /// </summary>
        public static bool IsValid(string value)
        {
            return value != null && value.Length >= MinLength && value.Length <= MaxLength;
        }

        private static void Validate(string value)
        {
            if (!IsValid(value))
                throw new ArgumentException($"Device ID must be from {MinLength} up to {MaxLength} characters long.", nameof(value));
        }

        /// <summary>
        /// Null maps to null, but an empty or too-long string throws, so an assignment like
        /// DeviceId id = "" fails at run time.
        /// </summary>
        public static implicit operator DeviceId(string value)
        {
            return value == null ? null : new DeviceId(value);
        }

        public static implicit operator string(DeviceId id)
        {
            return id == null ? null : id.value;
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var that = obj as DeviceId;
            return that != null && Equals(that);
        }

        public bool Equals(DeviceId other)
        {
            return Equals(this, other);
        }

        /// <summary>
        /// The reference check covers two nulls or the same instance. Otherwise the values match
        /// only if every character matches exactly, so "abc" and "ABC" differ.
        /// </summary>
        public static bool Equals(DeviceId x, DeviceId y)
        {
            if (ReferenceEquals(x, y))
                return true;
            if (x is null || y is null)
                return false;

            return string.Equals(x.value, y.value, StringComparison.Ordinal);
        }

        public static bool operator ==(DeviceId x, DeviceId y)
        {
            return Equals(x, y);
        }

        public static bool operator !=(DeviceId x, DeviceId y)
        {
            return !Equals(x, y);
        }

        /// <summary>
        /// A null argument sorts before any instance. Otherwise ordinal order applies, where "Z"
        /// precedes "a".
        /// </summary>
        public int CompareTo(DeviceId other)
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
