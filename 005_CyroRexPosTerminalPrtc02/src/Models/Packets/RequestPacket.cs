/*
 * Serializes an outgoing request into framed bytes. Each data field becomes its identifier
 * character followed by its value, and the fields are joined with FS. The header fields and the
 * data length are written as text between STX and ETX. An LRC over every byte after STX, ETX
 * included, is appended as the final byte.
 */
using CyroRex.PosTerminal.Prtc02.Builders;
using CyroRex.PosTerminal.Prtc02.Helpers;
using System;
using System.Linq;
using System.Text;

namespace CyroRex.PosTerminal.Prtc02.Models.Packets
{
    internal sealed class RequestPacket : PacketBase
    {
        public RequestPacket(RequestPacketHeader header, RequestPacketData data, Encoding encoding) : base(header, data, encoding)
        {
            Header = header ?? throw new ArgumentNullException(nameof(header));
            Data = data ?? throw new ArgumentNullException(nameof(data));
        }

        public RequestPacketHeader Header { get; }

        public RequestPacketData Data { get; }

        public byte[] GetCommandBytes()
        {
            // Fields with null or empty values are dropped, so unset optional parameters never
            // reach the wire. Field 'M' with value 500 becomes "M500".
            var commandData = Data.Where(i => !string.IsNullOrEmpty(i.Value))
                                  .Select(i => "" + (char)i.Key + i.Value)
                                  .ToList();

            var commandDataString = string.Join(((char)WhiteSpaceChars.FS).ToString(), commandData);

            // The length is the character count of the joined string, which matches the encoded
            // byte count only for single-byte encodings. For example, "A100", FS and "V5" give 7.
            var dataLength = (DataLength)commandDataString.Length;

            var header = Header;

            // The header values are written as their ToString text in this fixed order, and the
            // command is written as a single character.
            var requestBuilder = new ByteArrayBuilder(Encoding).Add(WhiteSpaceChars.STX)
                                                                 .Add(header.ProtocolName.ToString())
                                                                 .Add(header.ProtocolVersion.ToString())
                                                                 .Add((char)header.Command)
                                                                 .Add(header.Subcommand.ToString())
                                                                 .Add(header.SourceId.ToString())
                                                                 .Add(header.DestinationId.ToString())
                                                                 .Add(header.SessionId.ToString())
                                                                 .Add(header.PacketId.ToString())
                                                                 .Add(dataLength.ToString())
                                                                 .Add(commandDataString)
                                                                 .Add(WhiteSpaceChars.ETX);

            // Skip(1) leaves STX out of the checksum while ETX stays in, the same byte range that
            // ResponsePacket.FromBytes checks. The builder is then extended with the LRC and built
            // again.
            var lrc = requestBuilder.Build().Skip(1).CalculateLRC();

            requestBuilder.Add(lrc);

            return requestBuilder.Build();
        }
    }
}
