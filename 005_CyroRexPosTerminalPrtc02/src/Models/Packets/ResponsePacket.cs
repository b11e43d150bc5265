/*
 * Parses framed response bytes from the terminal. TryGetTotalResponseLength lets a reader learn
 * from the first 54 bytes how long the whole frame is. FromBytes then checks the STX and ETX
 * framing, the XOR checksum and the declared data length, and splits the 49-character header and
 * the FS-separated data fields. Result classes read those fields through Data.
 */
using CyroRex.PosTerminal.Prtc02.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CyroRex.PosTerminal.Prtc02.Models.Packets
{
    internal sealed class ResponsePacket : PacketBase
    {
        /// <summary>
        /// This is the smallest possible frame: STX, 49 header characters, 4 length characters, ETX
        /// and the LRC, with no data.
        /// </summary>
        public const int MinLength = 56;

        public ResponsePacket(ResponsePacketHeader header, ResponsePacketData data, Encoding encoding) : base(header, data, encoding)
        {
            Header = header;
            Data = data;
        }

        public ResponsePacketHeader Header { get; }

        public ResponsePacketData Data { get; }

        public static bool TryGetTotalResponseLength(byte[] data, Encoding encoding, out int totalResponseLength)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            if (encoding == null)
            {
                throw new ArgumentNullException(nameof(encoding));
            }

            totalResponseLength = 0;

            // The four characters at offsets 50 to 53 hold the data length. Returning false before
            // 54 bytes arrive tells the caller to keep reading.
            const int startIndex = 50;
            const int dataLength = 4;

            if (data.Length < startIndex + dataLength)
            {
                return false;
            }

            // Substring indexes decoded characters, which line up with byte offsets only for
            // single-byte encodings. A parsed length of 10 gives a total of 66 bytes.
            if (DataLength.TryParse(encoding.GetString(data).Substring(startIndex, dataLength), out var value))
            {
                totalResponseLength = MinLength + (int)value;

                return true;
            }

            return false;
        }

        public static ResponsePacket FromBytes(byte[] data, Encoding encoding)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            if (encoding == null)
            {
                throw new ArgumentNullException(nameof(encoding));
            }

            var dataLength = data.Length;

            if (dataLength < MinLength)
            {
                throw new ArgumentException($"Invalid response format. Data must have at least {MinLength} bytes.", nameof(data));
            }

            if (data[0] != WhiteSpaceChars.STX)
            {
                throw new ArgumentException("Invalid response format. Start byte <STX> (0x02) not found.", nameof(data));
            }

            // ETX must sit in the next-to-last byte because the LRC takes the last one.
            if (data[dataLength - 2] != WhiteSpaceChars.ETX)
            {
                throw new ArgumentException("Invalid response format. End byte <ETX> (0x03) not found.", nameof(data));
            }

            // calculate LRC of actual packet data
            var actualLrc = data.Skip(1).Take(data.Length - 2).CalculateLRC();

            // LRC received from terminal
            var receivedLrc = data.Last();

            if (receivedLrc != actualLrc)
            {
                throw new InvalidOperationException($"Invalid checksum. Actual: 0x{receivedLrc:X2}, expected: 0x{actualLrc:X2}.");
            }

            var expectedDataLength = DataLength.Parse(encoding.GetString(data, 50, 4));

            var dataStartIndex = 54;
            // The data length excludes the 54 prefix bytes and the trailing ETX and LRC, so a
            // 66-byte frame has 10 data bytes.
            var actualDataLength = data.Length - dataStartIndex - 2;

            if(expectedDataLength != (DataLength)actualDataLength)
            {
                throw new InvalidOperationException("Data length indicated in message header does not match actual length of data in packet.");
            }

            // header == ProtocolName + ProtocolVersion + Command + Subcommand + SourceId + DestinationId + SessionId + PacketId
            var headerText = encoding.GetString(data, 1, 49);

            // data == Data fields
            var dataText = encoding.GetString(data, dataStartIndex, actualDataLength);

            // Parses the 49 header characters, taken from offset 1, into their separate header
            // values.
            var header = ResponsePacketHeader.Parse(headerText);

            // RemoveEmptyEntries means adjacent FS separators produce no field. Each remaining
            // segment's first character is its identifier and the rest is its value.
            var dataFieldsText = dataText.Split(new[] { (char)WhiteSpaceChars.FS }, StringSplitOptions.RemoveEmptyEntries);

            var dataFields = new Dictionary<PacketDataFieldIdentifier, string>();

            foreach (var field in dataFieldsText)
            {
                var id = (PacketDataFieldIdentifier)field[0];
                var value = field.Substring(1);

                // A repeated identifier keeps its last value because the indexer overwrites
                // earlier entries.
                dataFields[id] = value;
            }

            var responseData = new ResponsePacketData(dataFields);

            return new ResponsePacket(header, responseData, encoding);
        }
    }
}
