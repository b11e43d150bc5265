/*
 * Header for incoming packets with the command typed as ResponseCommandId. Parse turns a
 * fixed-width 49-character header string into this type by slicing it at fixed offsets and
 * converting each slice with that field type's own parser or cast.
 */
using System;

namespace CyroRex.PosTerminal.Prtc02.Models
{
    internal sealed class ResponsePacketHeader : PacketHeader
    {
        public ResponsePacketHeader(
            ProtocolName protocolName,
            ProtocolVersion protocolVersion,
            ResponseCommandId command,
            Subcommand subcommand,
            DeviceId sourceId,
            DeviceId destinationId,
            SessionId sessionId,
            PacketId packetId)
            : base(protocolName, protocolVersion, (char)command, subcommand, sourceId, destinationId, sessionId, packetId)
        {
            this.Command = command;
        }

        public new ResponseCommandId Command { get; }

        public static ResponsePacketHeader Parse(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentException($"'{nameof(value)}' cannot be null or whitespace.", nameof(value));
            }

            // Any other length is rejected before slicing, so every Substring call below stays in
            // range.
            if (value.Length != PacketHeader.Length)
            {
                throw new ArgumentException($"'{nameof(value)}' must be {PacketHeader.Length} characters long.", nameof(value));
            }

            var protocolName = (ProtocolName)value.Substring(0, 4);
            var protocolVersion = ProtocolVersion.Parse(value.Substring(4, 2));
            // The character at offset 6 is cast directly to the enum. A character with no matching
            // member still produces an enum value, and that value reaches Session's switch as an
            // unknown command.
            var command = (ResponseCommandId)value[6];
            var subcommand = new Subcommand(value.Substring(7, 2));

            // The device ids occupy 16-character padded fields at offsets 9 and 25. Trim removes
            // surrounding whitespace so that they compare equal to the configured ids in
            // Session.ValidateResponse.
            var sourceId = (DeviceId)value.Substring(9, 16).Trim();
            var destinationId = (DeviceId)value.Substring(25, 16).Trim();

            // Offsets 41 and 45 hold the four-character session id and packet id, which end the
            // 49-character header.
            var sessionId = SessionId.Parse(value.Substring(41, 4));
            var packetId = PacketId.Parse(value.Substring(45, 4));

            return new ResponsePacketHeader(protocolName, protocolVersion, command, subcommand, sourceId, destinationId, sessionId, packetId);
        }
    }
}
