/*
 * Represents a three-character response code as an immutable, validated value and exposes "000" as
 * the success code. Construction, whether direct or by implicit conversion from string, rejects
 * null and any other length, so instances always hold exactly three characters. Equality, hashing
 * and ordering work on the string with ordinal comparison. IsSuccess checks a code by value
 * against the shared Success instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace CyroRex.BrariVo.Models
{
    public sealed class ResponseCode : IEquatable<ResponseCode>, IComparable<ResponseCode>, IEnumerable<char>
    {
        public const byte Length = 3;

        public static readonly ResponseCode Success = new ResponseCode("000");

        private readonly string value;

        public ResponseCode(string value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));

            Validate(value);

            this.value = value;
        }

        /// <summary>
        /// Returns false rather than throwing, so input can be checked before a code is built from
        /// it.
        /// </summary>
        public static bool IsValid(string value)
        {
            return value != null && value.Length == Length;
        }

        private static void Validate(string value)
        {
            if (!IsValid(value))
                throw new ArgumentException($"Response code must be {Length} characters long.", nameof(value));
        }

        /// <summary>
        /// Null stays null. A non-null string of any length other than three, such as "00", throws
        /// ArgumentException.
        /// </summary>
        public static implicit operator ResponseCode(string value)
        {
            return value == null ? null : new ResponseCode(value);
        }

        public static implicit operator string(ResponseCode id)
        {
            return id == null ? null : id.value;
        }

        /// <summary>
        /// Compares by value, so a code built from "000" counts as success even when it is a
        /// different instance from Success.
        /// </summary>
        public bool IsSuccess()
        {
            return Equals(Success);
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // The as cast yields null for other types and for null, and the static Equals then
            // returns false because this instance is not null.
            var that = obj as ResponseCode;
            return Equals(that);
        }

        public bool Equals(ResponseCode other)
        {
            return Equals(this, other);
        }

        /// <summary>
        /// Two null references are equal, while one null and one instance are not. Non-null values
        /// must match character for character.
        /// </summary>
        public static bool Equals(ResponseCode x, ResponseCode y)
        {
            if (ReferenceEquals(x, y))
                return true;
            if (x is null || y is null)
                return false;

            return string.Equals(x.value, y.value, StringComparison.Ordinal);
        }

        public static bool operator ==(ResponseCode x, ResponseCode y)
        {
            return Equals(x, y);
        }

        public static bool operator !=(ResponseCode x, ResponseCode y)
        {
            return !Equals(x, y);
        }

        /// <summary>
        /// Null sorts first. Otherwise ordinal order applies, so "000" &lt; "100" &lt; "A00".
        /// </summary>
        public int CompareTo(ResponseCode other)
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
