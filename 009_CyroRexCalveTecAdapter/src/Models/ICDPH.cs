/*
 * Holds an identifier string that must be "SK" followed by 8 to 10 digits. The constructor throws
 * ArgumentNullException on null and ArgumentException on any other mismatch. Create builds one by
 * prefixing "SK" to the string form of a DIC, and the result goes through the same check. Equality
 * and ordering ignore case, and the characters can be enumerated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;


namespace CyroRex.CalveTecAdapter.Models
{
    [SuppressMessage("Style", "IDE1006")]
    public sealed class ICDPH : IEquatable<ICDPH>, IComparable<ICDPH>, ICloneable, IEnumerable<char>
    {
        readonly string value;


        public ICDPH(string value)
        {
            if (value is null)
                throw new ArgumentNullException(nameof(value));

            Validate(value);

            this.value = value;
        }


        public int Length => value.Length;


        public static bool IsValid(string value)
        {
            // The pattern is case-sensitive, so "sk12345678" is rejected. Because stored values
            // hold only an upper-case prefix and digits, the case-insensitive comparisons below
            // give the same result as ordinal ones and agree with the ordinal hash code.
            return value != null && Regex.IsMatch(value, "^SK[0-9]{8,10}$");
        }


        static void Validate(string value)
        {
            if (!IsValid(value))
                throw new ArgumentException("IČ DPH má nesprávny formát.", nameof(value));
        }


        public static implicit operator ICDPH(string value) => value != null ? new ICDPH(value) : null;


        public static implicit operator string(ICDPH icDph) => icDph?.value;


        public override int GetHashCode() => value.GetHashCode();


        public override bool Equals(object obj) => Equals(obj as ICDPH);


        public bool Equals(ICDPH other) => Equals(this, other);


        public static bool Equals(ICDPH x, ICDPH y)
        {
            if (ReferenceEquals(x, y))
                return true;

            if (x is null || y is null)
                return false;

            return string.Equals(x.value, y.value, StringComparison.OrdinalIgnoreCase);
        }


        public static bool operator ==(ICDPH x, ICDPH y) => Equals(x, y);


        public static bool operator !=(ICDPH x, ICDPH y) => !Equals(x, y);


        /// <summary>
        /// Unlike equality, a null argument throws here rather than ordering first.
        /// </summary>
        public int CompareTo(ICDPH other)
        {
            if (other is null)
                throw new ArgumentNullException(nameof(other));

            return string.Compare(value, other.value, StringComparison.OrdinalIgnoreCase);
        }


        public override string ToString() => value;


        public static ICDPH Create(DIC dic)
        {
            if (dic is null)
                throw new ArgumentNullException(nameof(dic));


            // The constructor validates the combined string and throws ArgumentException unless
            // the DIC's string form is 8 to 10 digits; for example, "12345678" becomes
            // "SK12345678" and passes.
            return new ICDPH($"SK{dic}");
        }


        public ICDPH DeepClone() => new ICDPH(value);


        object ICloneable.Clone() => DeepClone();


        public IEnumerator<char> GetEnumerator() => value.GetEnumerator();


        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
