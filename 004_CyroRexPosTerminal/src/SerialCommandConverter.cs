/*
 * Turns Message objects into framed serial commands, and framed replies back into messages.
 * GetCommand joins the non-empty fixed parameters, then each non-empty optional field behind a
 * 0x1C separator. It wraps them between 0x02 and 0x03 through the overridable ComposeCommand and
 * appends an LRC byte computed over everything after the leading 0x02. For replies,
 * IsResponseComplete tells a reader when enough bytes have arrived. ParseResponse then checks the
 * same frame layout and checksum before splitting the payload into a result digit and keyed
 * optional fields. The encoding chosen at construction, ASCII by default, is used in both
 * directions.
 */
using CyroRex.PosTerminal.Extensions;
using CyroRex.PosTerminal.Helpers;
using CyroRex.PosTerminal.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CyroRex.PosTerminal
{
    public class SerialCommandConverter<TMessage> : ICommandConverter<TMessage>
        where TMessage : Message, new()
    {
        /// <summary>
        /// Protected so that ComposeCommand overrides encode their text with the same encoding as
        /// the base class.
        /// </summary>
        protected Encoding encoding;

        protected const byte OptionalFieldSeparator = 0x1C;

        protected const byte CommandStart = 0x02;
        protected const byte CommandEnd = 0x03;

        public SerialCommandConverter(Encoding encoding)
        {
            this.encoding = encoding ?? throw new ArgumentNullException(nameof(encoding));
        }
        public SerialCommandConverter() : this(Encoding.ASCII)
        {
        }

        public byte[] GetCommand(Message request)
        {
            var fixedParams = request.FixedParameters;
            var optionalParams = request.OptionalParameters;
            var optionalFieldSeparator = OptionalFieldSeparator;

            // This array is used to keep track of appending the fixed parameters.
            var fixedParamsByteArray = new ByteArray(encoding);

            foreach (var param in fixedParams)
            {
                // Null or empty fixed parameters are skipped, so nothing at all is written for
                // them in the frame.
                if (string.IsNullOrEmpty(param)) continue;

                fixedParamsByteArray.Add(param);
            }


            // This array is used to keep track of appending the conditional parameters.
            var optionalParamsByteArray = new ByteArray(encoding);

            foreach (var kvp in optionalParams)
            {
                var fieldValue = kvp.Value;

                // Optional fields without a value are left out entirely, including their separator
                // and identifier.
                if (string.IsNullOrEmpty(fieldValue)) continue;

                var fieldIdentifier = kvp.Key;

                optionalParamsByteArray.AddOptionalParam(optionalFieldSeparator, fieldIdentifier, fieldValue);
            }

            var byteArray = ComposeCommand(fixedParamsByteArray, optionalParamsByteArray);

            // Skip(1) keeps the 0x02 out of the checksum, so the LRC covers the body and the
            // closing 0x03; GetCommandPayload verifies replies over the same span.
            byte checksum = ChecksumHelper.CalculateLRC(byteArray.GetBytes().Skip(1).ToArray());

            // The checksum goes after 0x03, so every outgoing frame is 0x02, body, 0x03, LRC.
            byteArray.Add(checksum);

            return byteArray.GetBytes();
        }

        /// <summary>
        /// Virtual so a subclass can change the body layout; the base version simply places fixed
        /// bytes, then optional bytes, between the start and end markers.
        /// </summary>
        protected virtual ByteArray ComposeCommand(ByteArray fixedParamsArray, ByteArray optionalParamsArray)
        {
            var result = new ByteArray(encoding);

            result.Add(CommandStart);
            result.AddRange(fixedParamsArray.GetBytes());
            result.AddRange(optionalParamsArray.GetBytes());
            result.Add(CommandEnd);

            return result;
        }

        public bool IsResponseComplete(IEnumerable<byte> data)
        {
            // A null buffer counts as zero bytes and is therefore incomplete. The end marker is
            // tested at the second-to-last position because the last byte is the checksum. For
            // example, 0x02, one byte, 0x03, LRC has a count of 4 with 0x03 at index 2.
            var count = data?.Count() ?? 0;
            return count > 2
                && data.First() == CommandStart
                && data.ElementAt(count - 2) == CommandEnd;
        }

        public TMessage ParseResponse(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            // Throws before any parsing if the markers or the checksum are wrong, so callers get
            // an exception rather than a partly filled message.
            var commandPayload = GetCommandPayload(data);
            var responseText = encoding.GetString(commandPayload);

            // The first payload character is the transaction result; char.GetNumericValue returns
            // -1 for a non-digit, and the cast keeps that -1.
            var resultCode = (int)char.GetNumericValue(responseText[0]);
            var response = new TMessage
            {
                TransactionResult = resultCode,
            };

            // Substring(1) drops the result character, and RemoveEmptyEntries discards the empty
            // piece before a leading separator as well as any back-to-back separators.
            var fields = responseText
                .Substring(1)
                .Split(new[] { (char)OptionalFieldSeparator }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var field in fields)
            {
                // Each field is one identifier character followed by its value; if an identifier
                // repeats, the later value overwrites the earlier one.
                var key = field[0];
                var value = field.Substring(1);

                response.OptionalParameters[key] = value;
            }

            return response;
        }

        private static byte[] GetCommandPayload(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            var datalength = data.Length;

            // Three bytes is the shortest possible frame: start marker, end marker and checksum
            // around an empty body.
            if (datalength < 3)
            {
                throw new ArgumentException($"Command payload is too short. Actual length: '{datalength}'.", nameof(data));
            }

            if (data[0] != CommandStart)
            {
                throw new InvalidOperationException("Malformed data - leading <STX> (0x02) byte not found.");
            }

            // Takes everything between the leading 0x02 and the final checksum byte. For 0x02 0x30
            // 0x03 L the content is 0x30 0x03, which must end in 0x03.
            var content = data.Skip(1).Take(data.Length - 2).ToArray();

            if (content.Last() != CommandEnd)
            {
                throw new InvalidOperationException("Malformed data - trailing <ETX> (0x03) byte not found.");
            }

            var actualChecksum = data.Last();
            // The LRC is recomputed over the content including 0x03 but excluding 0x02, matching
            // how GetCommand built it.
            var calculatedChecksum = ChecksumHelper.CalculateLRC(content);

            if (actualChecksum != calculatedChecksum)
            {
                throw new InvalidOperationException($"Invalid checksum. Actual: 0x{actualChecksum:X2}, expected: 0x{calculatedChecksum:X2}.");
            }

            // strip off the trailing <ETX> byte from the payload
            return content.Take(content.Length - 1).ToArray();
        }
    }
}
