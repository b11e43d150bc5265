/*
 * Holds a display line number as a short that is 1 to 6 whenever it is built through a constructor
 * or the implicit conversion from short, both of which throw ArgumentOutOfRangeException outside
 * that range. Equality, ordering, hashing and formatting all use the stored short. Every
 * IConvertible member casts it to IConvertible and forwards the call, so conversions behave as
 * they do for a short between 1 and 6.
 */
using System;


namespace CyroRex.CalveTecAdapter.Models
{
    public struct DisplayLine : IEquatable<DisplayLine>, IComparable<DisplayLine>, IFormattable, IConvertible
    {
        public const short MinValue = 1;
        public const short MaxValue = 6;

        /// <summary>
        /// The only state; every comparison, hash, format and conversion reads this value.
        /// </summary>
        private readonly short value;


        /// <summary>
        /// Copying goes through the short constructor, so the range check runs again on the copied
        /// value.
        /// </summary>
        public DisplayLine(DisplayLine number)
            : this(number.value)
        {}


        public DisplayLine(short value)
        {
            // Values 0 and 7 fail here, e.g. new DisplayLine(7) throws, while 1 through 6 are
            // stored unchanged.
            if (!IsValid(value))
                throw new ArgumentOutOfRangeException(nameof(value));

            this.value = value;
        }


        public static bool IsValid(short value) => value >= MinValue && value <= MaxValue;


        /// <summary>
        /// Throws for out-of-range input, so an assignment such as DisplayLine line = 9; fails at
        /// run time rather than at compile time.
        /// </summary>
        public static implicit operator DisplayLine(short value) => new DisplayLine(value);


        public static implicit operator short(DisplayLine number) => number.value;


        public override int GetHashCode() => value.GetHashCode();


        /// <summary>
        /// Any boxed value that is not a DisplayLine, including null, gives false.
        /// </summary>
        public override bool Equals(object obj) => obj is DisplayLine && Equals((DisplayLine)obj);


        public bool Equals(DisplayLine other) => Equals(this, other);


        public static bool Equals(DisplayLine x, DisplayLine y) => x.value == y.value;


        public static bool operator ==(DisplayLine x, DisplayLine y) => Equals(x, y);


        public static bool operator !=(DisplayLine x, DisplayLine y) => !Equals(x, y);


        public int CompareTo(DisplayLine other) => value.CompareTo(other.value);


        public string ToString(string format) => value.ToString(format);


        public string ToString(string format, IFormatProvider provider) =>
            value.ToString(format, provider);


        public override string ToString() => value.ToString();


        public TypeCode GetTypeCode() => value.GetTypeCode();


        public bool ToBoolean(IFormatProvider provider) => ((IConvertible)value).ToBoolean(provider);


        public byte ToByte(IFormatProvider provider) => ((IConvertible)value).ToByte(provider);


        public char ToChar(IFormatProvider provider) => ((IConvertible)value).ToChar(provider);


        /// <summary>
        /// The short's own conversion to DateTime throws InvalidCastException, so this member
        /// always throws.
        /// </summary>
        public DateTime ToDateTime(IFormatProvider provider) => ((IConvertible)value).ToDateTime(provider);


        public decimal ToDecimal(IFormatProvider provider) => ((IConvertible)value).ToDecimal(provider);


        public double ToDouble(IFormatProvider provider) => ((IConvertible)value).ToDouble(provider);


        public short ToInt16(IFormatProvider provider) => ((IConvertible)value).ToInt16(provider);


        public int ToInt32(IFormatProvider provider) => ((IConvertible)value).ToInt32(provider);


        public long ToInt64(IFormatProvider provider) => ((IConvertible)value).ToInt64(provider);


        public sbyte ToSByte(IFormatProvider provider) => ((IConvertible)value).ToSByte(provider);


        public float ToSingle(IFormatProvider provider) => ((IConvertible)value).ToSingle(provider);


        public string ToString(IFormatProvider provider) => ((IConvertible)value).ToString(provider);


        public object ToType(Type conversionType, IFormatProvider provider) =>
            ((IConvertible)value).ToType(conversionType, provider);


        public ushort ToUInt16(IFormatProvider provider) => ((IConvertible)value).ToUInt16(provider);


        public uint ToUInt32(IFormatProvider provider) => ((IConvertible)value).ToUInt32(provider);


        public ulong ToUInt64(IFormatProvider provider) => ((IConvertible)value).ToUInt64(provider);


        public static bool operator <(DisplayLine left, DisplayLine right) => left.CompareTo(right) < 0;


        public static bool operator <=(DisplayLine left, DisplayLine right) => left.CompareTo(right) <= 0;


        public static bool operator >(DisplayLine left, DisplayLine right) => left.CompareTo(right) > 0;


        public static bool operator >=(DisplayLine left, DisplayLine right) => left.CompareTo(right) >= 0;
    }
}
