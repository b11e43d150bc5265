/*
 * Holds an immutable string of 1 to 16 characters of any kind, checked by the constructor that the
 * implicit conversion from string also uses. Equality and ordering compare the text ordinally, so
 * they are case-sensitive. Instances can be enumerated character by character. ToString passes the
 * text to the CropAndRightAlign extension with MaxLength and a space, while the conversion to
 * string and ToString(IFormatProvider) return the raw text.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace CyroRex.PosTerminal.Prtc02.Models
{
    /// <summary>
    /// Gets or sets variable length alphanumeric datafield with data length 001 - 016.
    /// </summary>
    public sealed class DeviceId : IEquatable<DeviceId>, IComparable<DeviceId>, IEnumerable<char>
    {
        public const int MinLength = 1;
        public const int MaxLength = 16;
        /// <summary>
        /// Equal to MaxLength; ToString itself passes MaxLength rather than this constant.
        /// </summary>
        public const int StringLength = 16;

        private readonly string value;

        public DeviceId(string value)
        {
            // Null is reported as ArgumentNullException here, before Validate would report it as
            // an ArgumentException.
            if (value is null) throw new ArgumentNullException(nameof(value));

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
            {
                throw new ArgumentException($"Device ID must be from {MinLength} up to {MaxLength} characters long.", nameof(value));
            }
        }

        /// <summary>
        /// Goes through the constructor, so a null or empty string throws instead of producing an
        /// instance.
        /// </summary>
        public static implicit operator DeviceId(string value)
        {
            return new DeviceId(value);
        }

        /// <summary>
        /// Returns the stored text without padding; converting a null DeviceId reference throws
        /// NullReferenceException.
        /// </summary>
        public static implicit operator string(DeviceId id)
        {
            return id.value;
        }

        #region IEquatable members

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return obj is DeviceId right && Equals(right);
        }

        public bool Equals(DeviceId other)
        {
            return Equals(this, other);
        }

        public static bool Equals(DeviceId x, DeviceId y)
        {
            // The same reference, including two nulls, counts as equal; exactly one null counts as
            // unequal.
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (x is null || y is null)
            {
                return false;
            }

            return String.Equals(x.value, y.value, StringComparison.Ordinal);
        }

        public static bool operator ==(DeviceId x, DeviceId y)
        {
            return Equals(x, y);
        }

        public static bool operator !=(DeviceId x, DeviceId y)
        {
            return !Equals(x, y);
        }

        #endregion

        #region IComparable members

        public int CompareTo(DeviceId other)
        {
            // Any instance sorts after null.
            if (other is null) return 1;
            return string.Compare(value, other.value, StringComparison.Ordinal);
        }

        #endregion

        #region IFormattable members

        public override string ToString()
        {
            return value.CropAndRightAlign(MaxLength, ' ');
        }

        public string ToString(IFormatProvider formatProvider)
        {
            // string.ToString(IFormatProvider) returns the text unchanged, so no CropAndRightAlign
            // formatting is applied here.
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
