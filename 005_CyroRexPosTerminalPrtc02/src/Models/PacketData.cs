/*
 * Read-only map of packet field identifiers to raw string values, with typed getters that derived
 * packets use to read fields. Each getter comes in two forms. The plain form throws
 * InvalidOperationException when the field is absent or malformed. The OrNull form returns null
 * only when the field is absent and otherwise parses the same way as the plain form.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;

namespace CyroRex.PosTerminal.Prtc02.Models
{
    internal abstract class PacketData : ReadOnlyDictionary<PacketDataFieldIdentifier, string>
    {
        public PacketData(IDictionary<PacketDataFieldIdentifier, string> data)
            : base(data)
        {
        }

        protected internal string? GetStringOrNull(PacketDataFieldIdentifier id)
        {
            if (!this.ContainsKey(id))
            {
                return null;
            }

            return this[id];
        }

        protected internal string GetString(PacketDataFieldIdentifier id)
        {
            if (!this.TryGetValue(id, out var result))
            {
                throw new InvalidOperationException($"The field with identifier '{id}' was not found.");
            }

            return result;
        }

        protected internal ulong? GetNumberOrNull(PacketDataFieldIdentifier id)
        {
            if (!this.ContainsKey(id))
            {
                return null;
            }

            // Unlike GetNumber, a present but non-numeric value here surfaces as the
            // FormatException from ulong.Parse rather than an InvalidOperationException.
            return ulong.Parse(this[id]);
        }

        protected internal ulong GetNumber(PacketDataFieldIdentifier id)
        {
            if (!this.TryGetValue(id, out var value))
            {
                throw new InvalidOperationException($"The field with identifier '{id}' was not found.");
            }

            if (!ulong.TryParse(value, out var result))
            {
                throw new InvalidOperationException($"Value '{value}' for field with identifier '{id}' is not an valid number.");
            }

            return result;
        }

        protected internal int GetInteger(PacketDataFieldIdentifier id)
        {
            if (!this.TryGetValue(id, out var value))
            {
                throw new InvalidOperationException($"The field with identifier '{id}' was not found.");
            }

            if (!int.TryParse(value, out var result))
            {
                throw new InvalidOperationException($"Value '{value}' for field with identifier '{id}' is not an valid number.");
            }

            return result;
        }

        protected internal TEnum GetNumericEnum<TEnum>(PacketDataFieldIdentifier id)
            where TEnum : Enum
        {
            var value = this.GetInteger(id);

            // The boxed int is unboxed straight to TEnum, so this only succeeds for enums whose
            // underlying type is int. Other underlying types throw InvalidCastException.
            return (TEnum)(object)value;
        }

        protected internal TEnum? GetNumericEnumOrNull<TEnum>(PacketDataFieldIdentifier id)
            where TEnum : struct, Enum
        {
            if (!this.ContainsKey(id))
            {
                return null;
            }

            return this.GetNumericEnum<TEnum>(id);
        }

        protected internal TEnum GetCharEnum<TEnum>(PacketDataFieldIdentifier id)
            where TEnum : struct, Enum
        {
            var value = this.GetString(id);

            if (value.Length != 1)
            {
                throw new InvalidOperationException($"The field with identifier '{id}' expected to be single character.");
            }

            // The single character's code becomes the enum value; for example, "A" yields the
            // member whose value is 65. A field of any other length throws.
            return (TEnum)Enum.ToObject(typeof(TEnum), (ushort)value[0]);
        }

        protected internal TEnum? GetCharEnumOrNull<TEnum>(PacketDataFieldIdentifier id)
            where TEnum : struct, Enum
        {
            if (!this.ContainsKey(id))
            {
                return null;
            }

            return this.GetCharEnum<TEnum>(id);
        }

        /// <summary>
        /// Returns null for a missing, empty or whitespace field. Otherwise the comparison is exact
        /// and case-sensitive, so with the default "Y", the value "N" gives false and so does "y".
        /// </summary>
        protected internal bool? GetBooleanOrNull(PacketDataFieldIdentifier id, string truthyValue = "Y")
        {
            if (string.IsNullOrWhiteSpace(truthyValue))
            {
                throw new ArgumentException($"'{nameof(truthyValue)}' cannot be null or whitespace.", nameof(truthyValue));
            }

            var value = this.GetStringOrNull(id);

            // A field that is present but blank is treated the same as a missing one.
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            return value == truthyValue;
        }

        /// <summary>
        /// Missing or empty fields give null. Any other value must match the format exactly under
        /// the invariant culture, by default fourteen digits from year to second, or ParseExact
        /// throws FormatException.
        /// </summary>
        protected internal DateTime? GetDateTimeOptionalParameter(PacketDataFieldIdentifier id, string dateTimeFormat = "yyyyMMddHHmmss")
        {
            var value = this.GetStringOrNull(id);

            if (!string.IsNullOrEmpty(value))
            {
                return DateTime.ParseExact(value, dateTimeFormat, CultureInfo.InvariantCulture);
            }

            return null;
        }
    }
}
