/*
 * Holds an immutable string of 3 to 16 characters that must also pass
 * StringExtensions.IsAlphaNumeric. Construction and the implicit conversion from string both
 * validate, while Create passes null through instead of throwing. Equality and ordering use
 * ordinal comparison, and every way of reading the text back returns it unpadded.
 */
using System;

namespace CyroRex.PosTerminal.Prtc02.Models
{
    /// <summary>
    /// Gets or sets variable length alphanumeric datafield with data length 003 - 016.
    /// </summary>
    public sealed class TaskId : IEquatable<TaskId>, IComparable<TaskId>
    {
        public const int MinLength = 3;
        public const int MaxLength = 16;
        /// <summary>
        /// Equal to MaxLength; no member shown here reads it.
        /// </summary>
        public const int StringLength = 16;

        private readonly string value;

        public TaskId(string value)
        {
            // Null throws ArgumentNullException before Validate would report an ArgumentException.
            if (value is null) throw new ArgumentNullException(nameof(value));
            Validate(value);
            this.value = value;
        }

        public int Length => value.Length;

        public static bool IsValid(string value)
        {
            // All four conditions must hold. "AB" fails on length before IsAlphaNumeric is
            // reached, and a 17-character string fails too.
            return value != null && value.Length >= MinLength && value.Length <= MaxLength && StringExtensions.IsAlphaNumeric(value);
        }

        private static void Validate(string value)
        {
            if (!IsValid(value))
            {
                // A text of valid length that fails the IsAlphaNumeric check also ends up here
                // with this same message.
                throw new ArgumentException($"Task ID must be from {MinLength} up to {MaxLength} characters long.", nameof(value));
            }
        }

        public static implicit operator TaskId(string value)
        {
            return new TaskId(value);
        }

        public static implicit operator string(TaskId id)
        {
            return id.value;
        }

        /// <summary>
        /// Null input returns null, so an optional value can be converted without a null check.
        /// Non-null input is fully validated and can throw.
        /// </summary>
        public static TaskId Create(string value)
        {
            return value != null
                ? new TaskId(value)
                : null;
        }

        #region IEquatable members

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return obj is TaskId right && Equals(right);
        }

        public bool Equals(TaskId other)
        {
            return Equals(this, other);
        }

        public static bool Equals(TaskId x, TaskId y)
        {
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

        public static bool operator ==(TaskId x, TaskId y)
        {
            return Equals(x, y);
        }

        public static bool operator !=(TaskId x, TaskId y)
        {
            return !Equals(x, y);
        }

        #endregion

        #region IComparable members

        public int CompareTo(TaskId other)
        {
            // Null sorts before every instance; otherwise the order follows the ordinal character
            // values.
            if (other is null) return 1;
            return string.Compare(value, other.value, StringComparison.Ordinal);
        }

        #endregion

        #region IFormattable members

        public override string ToString()
        {
            // Returns the text unpadded, whatever its length.
            return value;
        }

        public string ToString(IFormatProvider formatProvider)
        {
            return value.ToString(formatProvider);
        }

        #endregion
    }
}
