/*
 * Collects a request's parameters one at a time, turning each kind of value into text with the
 * builder's culture; Build then hands the list to RequestPacket. Every overload ends in
 * Add(string), so the order of calls is the order of the parameters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CyroRex.PosTerminal.Dranonix
{
    /// <summary>
    /// Collects the request parameters in the order they are added; a null value stays as an
    /// empty parameter, so later parameters keep their positions.
    /// </summary>
    internal sealed class RequestPacketBuilder
    {
        private readonly CultureInfo culture;
        private readonly List<string> parameters;

        public RequestPacketBuilder(CultureInfo culture)
        {
            this.culture = culture ?? throw new ArgumentNullException(nameof(culture));
            this.parameters = new List<string>();
        }

        /// <summary>
        /// Adds the number of the enum member.
        /// </summary>
        public RequestPacketBuilder Add<TEnum>(TEnum value)
            where TEnum : struct, Enum
        {
            // Goes through the member's underlying number: TransactionType.Closure becomes "6".
            return this.Add(Convert.ToInt64(value, this.culture).ToString(this.culture));
        }

        public RequestPacketBuilder Add(decimal? value, string format, int maxLength)
        {
            // A null amount skips formatting and adds a null parameter; otherwise the length limit
            // applies to the formatted text.
            return this.Add(value?.ToString(format, this.culture), maxLength);
        }

        public RequestPacketBuilder Add(string value, int maxLength)
        {
            // The limit counts characters, so a value exactly maxLength long passes.
            if (value != null && value.Length > maxLength)
            {
                throw new ArgumentOutOfRangeException(nameof(value), value, $"The parameter can be at most {maxLength} characters long.");
            }

            return this.Add(value);
        }

        public RequestPacketBuilder Add(string value)
        {
            this.parameters.Add(value);
            return this;
        }

        public RequestPacketBuilder Add(bool value, string trueValue, string falseValue)
        {
            return this.Add(value ? trueValue : falseValue);
        }

        public RequestPacket Build()
        {
            return new RequestPacket(this.parameters);
        }
    }
}
