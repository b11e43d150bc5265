/*
 * Parses a framed response from the terminal and offers typed readers over its contents.
 * TryParseResponseTotalLength reads the four-digit content length at bytes 42 to 45, so a caller
 * can tell how many bytes make up the whole frame. FromBytes then checks the start and end bytes
 * and the LRC, cuts out the fixed-width header fields, and splits the content into a fixed-length
 * prefix and identifier-keyed data fields. Fixed-position getters read the prefix, and the generic
 * getters read the data fields.
 */
using CyroRex.BrariVo.Helpers;
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace CyroRex.BrariVo.Models
{
    /// <summary>
    /// Represents a response message sent by POS terminal to a Cash Register Device.
    /// </summary>
    internal sealed class ResponsePacket : PacketBase
    {
        /// <summary>
        /// Minimal response fame length - start and end frame characters,
        /// sender and recipient device identifiers, session ID, data length and LRC.
        /// The data between protocol fields is the variable length frame.
        /// </summary>
        public const int MinResponseLength = 48;

        public ResponsePacket()
            : base()
        {
        }

        public ResponseCommandId ResponseCommandId => (ResponseCommandId)this.CommandId;

        /// <summary>
        /// Tries to parse the first 46 bytes of response message  and determine total response length -
        /// minimal response length plus response content length.
        /// (see BRIRIBEX-Terminal-Interface-Spezifikation_v201-2.pdf, page 50, Appendix A "Ann√§herung" section).
        /// </summary>
        /// <param name="partialResponse">Message part containing first 46 bytes of response.
        /// Must not be <c>null</c> and must contain the fixed length protocol part.</param>
        /// <param name="responseLength">If successful, total response length in bytes; zero if failed to parse.</param>
        /// <returns><c>true</c> if successfully parsed, <c>false</c> otherwise.</returns>
        internal static bool TryParseResponseTotalLength(byte[] partialResponse, Encoding encoding, out int responseLength)
        {
            if (partialResponse is null)
            {
                throw new ArgumentNullException(nameof(partialResponse));
            }

            if (encoding is null)
            {
                throw new ArgumentNullException(nameof(encoding));
            }

            responseLength = 0;

            // Requires the full minimal frame length of 48 bytes and a leading start byte before
            // the length field is read.
            if (partialResponse == null || partialResponse.Length < ResponsePacket.MinResponseLength || partialResponse[0] != CommandStart)
            {
                return false;
            }

            // Bytes 42 to 45 hold the content length as decimal text; for example, "0012" gives a
            // total of 48 + 12 = 60 bytes. Non-numeric text returns false with the length left at
            // zero.
            if (int.TryParse(encoding.GetString(partialResponse, 42, 4), out int dataLength))
            {
                responseLength = ResponsePacket.MinResponseLength + dataLength;
                return true;
            }

            return false;
        }

        internal static ResponsePacket FromBytes(byte[] data, Encoding encoding)
        {
            if (data is null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            if (encoding is null)
            {
                throw new ArgumentNullException(nameof(encoding));
            }

            int dataLength = data.Length;

            // A frame with no content still needs 48 bytes: start byte, command id, 16 + 16 bytes
            // of device ids, 8 of session id, 4 of length, then the end byte and the LRC.
            if (dataLength < ResponsePacket.MinResponseLength)
            {
                throw new InvalidOperationException($"At least {ResponsePacket.MinResponseLength} bytes expected, received {dataLength}.");
            }

            // The end byte sits just before the trailing LRC byte, at the second-last position.
            if (data[0] != CommandStart || data[dataLength - 2] != CommandEnd)
            {
                throw new InvalidOperationException($"Invalid response format, STX and ETX bytes not found.");
            }

            var checksumInMessage = data.Last();
            // The last byte is the stored checksum; it is compared with the value ChecksumHelper
            // computes for the preceding dataLength - 1 bytes.
            var calculatedChecksum = ChecksumHelper.CalculateLRC(data, 0, dataLength - 1);

            if (checksumInMessage != calculatedChecksum)
            {
                throw new InvalidOperationException($"Invalid response format, LRC mismatch. Expected {calculatedChecksum}, actual {checksumInMessage}.");
            }

            // Header fields sit at fixed offsets (source 2 to 17, destination 18 to 33, session 34
            // to 41) and are whitespace-trimmed before conversion.
            var sourceDeviceId = encoding.GetString(data, 2, 16).Trim();
            var destinationDeviceId = encoding.GetString(data, 18, 16).Trim();
            var sessionId = encoding.GetString(data, 34, 8).Trim();
            // Unlike TryParseResponseTotalLength, this throws FormatException on a non-numeric
            // length. Content is decoded from offset 46 using that length as a byte count, and
            // Encoding.GetString throws ArgumentOutOfRangeException if the count runs past the
            // array.
            var responseContentLength = int.Parse(encoding.GetString(data, 42, 4));
            var responseContent = encoding.GetString(data, 46, responseContentLength);

            var fieldSeparator = (char)DataFieldSeparator;

            // The fixed-length part ends at the first separator; content with no separator is
            // all fixed data.
            var fixedLengthPartEndIndex = responseContent.IndexOf(fieldSeparator); // index of first separator symbol

            var fixedLengthData = fixedLengthPartEndIndex < 0
                ? responseContent
                : responseContent.Substring(0, fixedLengthPartEndIndex);

            // we begin from the fixed part end index because it is just data field separator symbol
            var responseDataFields = fixedLengthPartEndIndex < 0
                ? new string[0]
                : responseContent.Substring(fixedLengthPartEndIndex + 1)
                .Split(new[] { fieldSeparator });

            // The command id is the raw second byte, stored as a byte and cast to
            // ResponseCommandId only when read.
            var commandId = data[1];

            var response = new ResponsePacket()
            {
                CommandId = commandId,
                SourceDeviceId = (DeviceId)sourceDeviceId,
                DestinationDeviceId = (DeviceId)destinationDeviceId,
                SessionId = (SessionId)sessionId,
                FixedLengthData = fixedLengthData,
            };

            foreach (var responseDataField in responseDataFields)
            {
                // Each field is its identifier char followed by its content; for example, "B42"
                // gives key 'B' and value "42". An empty field, as from two adjacent separators or
                // a trailing one, makes indexing [0] throw IndexOutOfRangeException, and a
                // repeated identifier keeps its last value.
                var identifier = responseDataField[0];
                var content = responseDataField.Substring(1);

                response.Data[identifier] = content;
            }

            return response;
        }

        public ResponseCode GetResponseCode(int position) => (ResponseCode)GetFixedLengthParam(position, 3);

        public TransactionType GetTransactionType(int position) =>
            (TransactionType)GetFixedLengthParam(position, 2);

        public TransactionId GetTransactionId(int position) =>
            (TransactionId)GetFixedLengthParam(position, 5);

        private string GetFixedLengthParam(int position, int paramLength)
        {
            var endIndex = position + paramLength;

            // Throws instead of returning a shorter substring when the prefix ends before position
            // + length; for example, position 7 with length 3 needs at least 10 characters.
            if (this.FixedLengthData.Length < endIndex)
            {
                throw new InvalidOperationException($"Could not get fixed-length parameter of length {paramLength} " +
                    $"located at index {position}, when fixed data is of length {this.FixedLengthData.Length}.");
            }

            return this.FixedLengthData.Substring(position, paramLength);
        }

        public bool TryGetStringValue<TEnum>(TEnum id, out string value)
            where TEnum : Enum, IConvertible
        {
            // The enum value is converted to a char through IConvertible, so the enum's underlying
            // number must equal the identifier's character code.
            var identifier = Convert.ToChar(id);
            return this.Data.TryGetValue(identifier, out value);
        }

        public string GetStringValue<TEnum>(TEnum id)
            where TEnum : Enum, IConvertible
        {
            // A present key with a null value counts as missing here, while GetStringValueOrNull
            // returns that null as is.
            if (this.TryGetStringValue(id, out string value) && value != null)
            {
                return value;
            }

            throw new InvalidOperationException($"The '{id}' was not found in response data.");
        }

        public string GetStringValueOrNull<TEnum>(TEnum id)
            where TEnum : Enum, IConvertible
        {
            if (this.TryGetStringValue(id, out string value))
            {
                return value;
            }

            return null;
        }

        public int GetIntValue<TEnum>(TEnum id)
            where TEnum : Enum, IConvertible
        {
            return int.Parse(this.GetStringValue(id), CultureInfo.InvariantCulture);
        }

        public int? GetIntValueOrNull<TEnum>(TEnum id)
            where TEnum : Enum, IConvertible
        {
            if (this.TryGetStringValue(id, out string value))
            {
                // A present but non-numeric value throws FormatException rather than giving null;
                // only a missing field gives null.
                return int.Parse(value, CultureInfo.InvariantCulture);
            }

            return null;
        }

        public bool GetBooleanValue<TEnum>(TEnum id, string trueValue = "1", string falseValue = "0")
            where TEnum : Enum, IConvertible
        {
            // A missing field surfaces here as an exception; a present value other than the two
            // tokens has already thrown inside GetBooleanValueOrNull.
            var boolValue = this.GetBooleanValueOrNull(id, trueValue, falseValue);

            if (!boolValue.HasValue)
            {
                throw new InvalidOperationException($"The '{trueValue}' or '{falseValue}' value is expected.");
            }

            return boolValue.Value;
        }

        public bool? GetBooleanValueOrNull<TEnum>(TEnum id, string trueValue = "1", string falseValue = "0")
            where TEnum : Enum, IConvertible
        {
            if (!this.TryGetStringValue(id, out string value))
            {
                return null;
            }

            // Matching uses exact, case-sensitive ordinal string equality.
            if (value == trueValue)
            {
                return true;
            }
            else if (value == falseValue)
            {
                return false;
            }
            else
            {
                throw new InvalidOperationException($"The '{trueValue}' or '{falseValue}' value is expected, got '{value}'.");
            }
        }
    }
}
