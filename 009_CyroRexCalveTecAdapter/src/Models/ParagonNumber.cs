/*
 * Holds a positive 32-bit unsigned number; the constructor and the implicit conversion from uint
 * throw ArgumentOutOfRangeException for zero. Equality, hashing, ordering and formatting all use
 * the stored uint. Each IConvertible member casts it to IConvertible and forwards the call, so
 * narrowing conversions follow the rules of uint and throw when the number does not fit the target
 * type.
 */
using System;


namespace CyroRex.CalveTecAdapter.Models
{
    public struct ParagonNumber : IEquatable<ParagonNumber>, IComparable<ParagonNumber>, IFormattable, IConvertible
    {
        public const uint MinValue = 1;
        /// <summary>
        /// This equals the largest uint, so the upper check in IsValid can never fail and zero is
        /// the only value rejected.
        /// </summary>
        public const uint MaxValue = 4294967295;

        readonly uint value;


        /// <summary>
        /// Copying rebuilds the value through the checking constructor.
        /// </summary>
        public ParagonNumber(ParagonNumber number)
            : this(number.value)
        {}


        public ParagonNumber(uint value)
        {
            if (!IsValid(value))
                throw new ArgumentOutOfRangeException(nameof(value));

            this.value = value;
        }


        public static bool IsValid(uint value) => value >= MinValue && value <= MaxValue;


        /// <summary>
        /// An assignment from 0 throws at run time; any other uint is accepted.
        /// </summary>
        public static implicit operator ParagonNumber(uint value) => new ParagonNumber(value);


        public static implicit operator uint(ParagonNumber number) => number.value;


        public override int GetHashCode() => value.GetHashCode();


        public override bool Equals(object obj) => obj is ParagonNumber && Equals((ParagonNumber)obj);


        public bool Equals(ParagonNumber other) => Equals(this, other);


        public static bool Equals(ParagonNumber x, ParagonNumber y) => x.value == y.value;


        public static bool operator ==(ParagonNumber x, ParagonNumber y) => Equals(x, y);


        public static bool operator !=(ParagonNumber x, ParagonNumber y) => !Equals(x, y);


        /// <summary>
        /// Ordering follows the unsigned value, so 4294967295 sorts after 1 even though the same
        /// bits read as an int would be negative.
        /// </summary>
        public int CompareTo(ParagonNumber other) => value.CompareTo(other.value);


        public string ToString(string format) => value.ToString(format);


        public string ToString(string format, IFormatProvider provider) =>
            value.ToString(format, provider);


        public override string ToString() => value.ToString();


        public TypeCode GetTypeCode() => value.GetTypeCode();


        /// <summary>
        /// Every valid number is nonzero, so this returns true.
        /// </summary>
        public bool ToBoolean(IFormatProvider provider) => ((IConvertible)value).ToBoolean(provider);


        /// <summary>
        /// Throws OverflowException for numbers above 255.
        /// </summary>
        public byte ToByte(IFormatProvider provider) => ((IConvertible)value).ToByte(provider);


        /// <summary>
        /// Throws OverflowException for numbers above 65535.
        /// </summary>
        public char ToChar(IFormatProvider provider) => ((IConvertible)value).ToChar(provider);


        /// <summary>
        /// Always throws InvalidCastException, because uint does not convert to DateTime.
        /// </summary>
        public DateTime ToDateTime(IFormatProvider provider) => ((IConvertible)value).ToDateTime(provider);


        public decimal ToDecimal(IFormatProvider provider) => ((IConvertible)value).ToDecimal(provider);


        public double ToDouble(IFormatProvider provider) => ((IConvertible)value).ToDouble(provider);


        /// <summary>
        /// Throws OverflowException for numbers above 32767.
        /// </summary>
        public short ToInt16(IFormatProvider provider) => ((IConvertible)value).ToInt16(provider);


        /// <summary>
        /// Throws OverflowException for numbers above 2147483647, e.g. 3000000000.
        /// </summary>
        public int ToInt32(IFormatProvider provider) => ((IConvertible)value).ToInt32(provider);


        public long ToInt64(IFormatProvider provider) => ((IConvertible)value).ToInt64(provider);


        /// <summary>
        /// Throws OverflowException for numbers above 127.
        /// </summary>
        public sbyte ToSByte(IFormatProvider provider) => ((IConvertible)value).ToSByte(provider);


        public float ToSingle(IFormatProvider provider) => ((IConvertible)value).ToSingle(provider);


        public string ToString(IFormatProvider provider) => ((IConvertible)value).ToString(provider);


        public object ToType(Type conversionType, IFormatProvider provider) =>
            ((IConvertible)value).ToType(conversionType, provider);


        public ushort ToUInt16(IFormatProvider provider) => ((IConvertible)value).ToUInt16(provider);


        public uint ToUInt32(IFormatProvider provider) => ((IConvertible)value).ToUInt32(provider);


        public ulong ToUInt64(IFormatProvider provider) => ((IConvertible)value).ToUInt64(provider);


        public static bool operator <(ParagonNumber left, ParagonNumber right) => left.CompareTo(right) < 0;


        public static bool operator <=(ParagonNumber left, ParagonNumber right) => left.CompareTo(right) <= 0;


        public static bool operator >(ParagonNumber left, ParagonNumber right) => left.CompareTo(right) > 0;


        public static bool operator >=(ParagonNumber left, ParagonNumber right) => left.CompareTo(right) >= 0;
    }
}
