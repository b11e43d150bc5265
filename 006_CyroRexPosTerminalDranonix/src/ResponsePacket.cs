using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace CyroRex.PosTerminal.Dranonix
{
    /// <summary>
    /// A reply of the terminal. Its frame is the request's without the "TRANS" parameter: the
    /// start byte, each field followed by a backslash, the end byte and the LRC of the bytes after
    /// the start byte through the end byte. Fields are read by position, counted from 0.
    /// </summary>
    internal sealed class ResponsePacket : Packet
    {
        /// <summary>
        /// The format of a field that holds a date and time; the code names no other.
        /// </summary>
        internal const string DateTimeFormat = "ddMMyyyyHHmmss";

        public ResponsePacket(IEnumerable<string> parameters)
            : base(parameters)
        {
        }

        /// <summary>
        /// Returns false while the frame is incomplete; a complete frame with a wrong LRC throws,
        /// so the transport refuses it and the terminal sends it again.
        /// </summary>
        public static bool TryParse(IReadOnlyList<byte> bytes, Encoding encoding, out ResponsePacket packet)
        {
            packet = null;

            var list = bytes.ToList();
            var start = list.IndexOf(CommandStart);
            var end = start < 0 ? -1 : list.IndexOf(CommandEnd, start);

            if (end < 0 || end + 1 >= list.Count)
            {
                return false;
            }

            var lrc = ChecksumHelper.CalculateLRC(list, start + 1, end + 1);

            if (lrc != list[end + 1])
            {
                throw new InvalidDataException($"Invalid checksum. Received: 0x{list[end + 1]:X2}, expected: 0x{lrc:X2}.");
            }

            var fields = encoding.GetString(list.ToArray(), start + 1, end - start - 1).Split(MessageParamSeparator);

            // Every field is followed by the separator, so the last piece is the empty rest.
            packet = new ResponsePacket(fields.Take(fields.Length - 1));

            return true;
        }

        /// <summary>
        /// Gives null for a field beyond the end of the reply.
        /// </summary>
        public string GetString(Enum id)
        {
            var index = Convert.ToInt32(id, CultureInfo.InvariantCulture);

            return index < this.parameters.Count ? this.parameters[index] : null;
        }

        public bool? GetBoolean(Enum id, string trueValue, string falseValue)
        {
            var value = this.GetString(id);

            if (value == trueValue)
            {
                return true;
            }

            if (value == falseValue)
            {
                return false;
            }

            return null;
        }

        public TResult? GetEnum<TResult>(Enum id)
            where TResult : struct, Enum
        {
            var value = this.GetInteger(id);

            if (value == null || !Enum.IsDefined(typeof(TResult), value.Value))
            {
                return null;
            }

            return (TResult)Enum.ToObject(typeof(TResult), value.Value);
        }

        public DateTime? GetDateTime(Enum id)
        {
            return this.GetDateTime(id, DateTimeFormat);
        }

        public DateTime? GetDateTime(Enum id, string format)
        {
            return ParseDateTime(this.GetString(id), format, DateTimeStyles.None);
        }

        public DateTime? GetDateTime(Enum dateId, Enum timeId, string format)
        {
            return ParseDateTime(this.GetString(dateId) + this.GetString(timeId), format, DateTimeStyles.None);
        }

        /// <summary>
        /// The date part of the result is 0001-01-01.
        /// </summary>
        public DateTime? GetTime(Enum id, string format)
        {
            return ParseDateTime(this.GetString(id), format, DateTimeStyles.NoCurrentDateDefault);
        }

        public int? GetInteger(Enum id)
        {
            return int.TryParse(this.GetString(id), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : (int?)null;
        }

        public decimal? GetAmount(Enum id)
        {
            return decimal.TryParse(this.GetString(id), NumberStyles.Number, CultureInfo.InvariantCulture, out var value) ? value : (decimal?)null;
        }

        public IReadOnlyCollection<string> GetMultilineString(Enum id, char separator)
        {
            var value = this.GetString(id) ?? string.Empty;

            return value.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static DateTime? ParseDateTime(string value, string format, DateTimeStyles styles)
        {
            return DateTime.TryParseExact(value, format, CultureInfo.InvariantCulture, styles, out var result) ? result : (DateTime?)null;
        }
    }
}
