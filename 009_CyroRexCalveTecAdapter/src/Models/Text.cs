/*
 * Text is the base wrapper around a non-null immutable string that the receipt types build on. It
 * exposes the string through an indexer, Length, enumeration, implicit string conversions and
 * IConvertible. Value is protected, so outside code reads it by casting to string or by calling
 * ToString. Equals(Text), the static Equals and CompareTo(Text) route through protected virtual
 * string overloads that use the current culture, so a subclass can change comparison by overriding
 * those overloads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace CyroRex.CalveTecAdapter.Models
{
    /// <summary>
    /// Represents a basic text on a receipt.
    /// </summary>
    [DebuggerDisplay("Value = {Value,nq}")]
    public class Text : IEnumerable<char>, ICloneable, IComparable, IComparable<Text>, IConvertible, IEquatable<Text>
    {
        protected string Value { get; }

        public Text(string value)
        {
            // Null is the only rejected value; an empty string is accepted, and length rules are
            // left to the derived classes.
            Value = value ?? throw new ArgumentNullException(nameof(value));
        }

        public char this[int index] => Value[index];
        public int Length => Value.Length;

        #region ICloneable

        [DebuggerStepThrough]
        public object Clone() => MemberwiseClone();

        #endregion

        #region Equals, CompareTo and GetHashCode

        public override int GetHashCode() => Value.GetHashCode();

        public override bool Equals(object obj) => Equals(obj as Text);

        [DebuggerStepThrough]
        public bool Equals(Text other) => other != null && Equals((string)other);

        [DebuggerStepThrough]
        protected virtual bool Equals(string other) => Value.Equals(other, StringComparison.CurrentCulture);

        [DebuggerStepThrough]
        public static bool Equals(Text x, Text y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x is null || y is null) return false;

            return x.Equals(y);
        }

        /// <summary>
        /// A null obj casts to a null Text and ranks before any value because string.Compare orders
        /// null lowest, while an object of another type throws InvalidCastException from the cast.
        /// </summary>
        public int CompareTo(object obj) => CompareTo((Text)obj);
        public int CompareTo(Text other) => CompareTo((string)other);

        protected virtual int CompareTo(string other) => string.Compare(Value, other, StringComparison.CurrentCulture);

        [DebuggerStepThrough]
        public static bool operator ==(Text x, Text y) => Equals(x, y);

        [DebuggerStepThrough]
        public static bool operator !=(Text x, Text y) => !Equals(x, y);

        #endregion

        #region IEnumerable

        public IEnumerator<char> GetEnumerator() => Value.GetEnumerator();

        #endregion

        #region Cast operators

        [DebuggerStepThrough]
        public static implicit operator Text(string value) => value != null ? new Text(value) : default(Text);
        [DebuggerStepThrough]
        public static implicit operator string(Text text) => text?.Value;

        #endregion

        #region IConvertible

        [DebuggerStepThrough]
        TypeCode IConvertible.GetTypeCode() => Value.GetTypeCode();

        [DebuggerStepThrough]
        bool IConvertible.ToBoolean(IFormatProvider provider) => ((IConvertible)Value).ToBoolean(provider);

        [DebuggerStepThrough]
        byte IConvertible.ToByte(IFormatProvider provider) => ((IConvertible)Value).ToByte(provider);

        [DebuggerStepThrough]
        char IConvertible.ToChar(IFormatProvider provider) => ((IConvertible)Value).ToChar(provider);

        [DebuggerStepThrough]
        DateTime IConvertible.ToDateTime(IFormatProvider provider) => ((IConvertible)Value).ToDateTime(provider);

        [DebuggerStepThrough]
        decimal IConvertible.ToDecimal(IFormatProvider provider) => ((IConvertible)Value).ToDecimal(provider);

        [DebuggerStepThrough]
        double IConvertible.ToDouble(IFormatProvider provider) => ((IConvertible)Value).ToDouble(provider);

        [DebuggerStepThrough]
        short IConvertible.ToInt16(IFormatProvider provider) => ((IConvertible)Value).ToInt16(provider);

        [DebuggerStepThrough]
        int IConvertible.ToInt32(IFormatProvider provider) => ((IConvertible)Value).ToInt32(provider);

        [DebuggerStepThrough]
        long IConvertible.ToInt64(IFormatProvider provider) => ((IConvertible)Value).ToInt64(provider);

        [DebuggerStepThrough]
        sbyte IConvertible.ToSByte(IFormatProvider provider) => ((IConvertible)Value).ToSByte(provider);

        [DebuggerStepThrough]
        float IConvertible.ToSingle(IFormatProvider provider) => ((IConvertible)Value).ToSingle(provider);

        [DebuggerStepThrough]
        string IConvertible.ToString(IFormatProvider provider) => ((IConvertible)Value).ToString(provider);

        [DebuggerStepThrough]
        object IConvertible.ToType(Type conversionType, IFormatProvider provider)
            => ((IConvertible)Value).ToType(conversionType, provider);

        [DebuggerStepThrough]
        ushort IConvertible.ToUInt16(IFormatProvider provider) => ((IConvertible)Value).ToUInt16(provider);

        [DebuggerStepThrough]
        uint IConvertible.ToUInt32(IFormatProvider provider) => ((IConvertible)Value).ToUInt32(provider);

        [DebuggerStepThrough]
        ulong IConvertible.ToUInt64(IFormatProvider provider) => ((IConvertible)Value).ToUInt64(provider);

        #endregion

        [DebuggerStepThrough]
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        [DebuggerStepThrough]
        public override string ToString() => Value;
    }
}
