/*
 * Common packet header holding the protocol name and version, the command character, the
 * subcommand, the source and destination device ids, the session id and the packet id. Derived
 * request and response headers add a typed command.
 */
using System;

namespace CyroRex.PosTerminal.Prtc02.Models
{
    internal abstract class PacketHeader
    {
        /// <summary>
        /// Fixed header width in characters: 4 for protocol name, 2 for version, 1 for command, 2
        /// for subcommand, 16 each for source and destination, and 4 each for session and packet
        /// id, which is how ResponsePacketHeader.Parse slices it.
        /// </summary>
        public const int Length = 49;

        public PacketHeader(
            ProtocolName protocolName,
            ProtocolVersion protocolVersion,
            char command,
            Subcommand subcommand,
            DeviceId sourceId,
            DeviceId destinationId,
            SessionId sessionId,
            PacketId packetId)
        {
            // Protocol name, subcommand and both device ids are required. The version, command,
            // session id and packet id are stored as given.
            this.ProtocolName = protocolName ?? throw new ArgumentNullException(nameof(protocolName));
            this.ProtocolVersion = protocolVersion;
            this.Command = command;
            this.Subcommand = subcommand ?? throw new ArgumentNullException(nameof(subcommand));
            this.SourceId = sourceId ?? throw new ArgumentNullException(nameof(sourceId));
            this.DestinationId = destinationId ?? throw new ArgumentNullException(nameof(destinationId));
            this.SessionId = sessionId;
            this.PacketId = packetId;
        }

        public ProtocolName ProtocolName { get; }

        public ProtocolVersion ProtocolVersion { get; }

        /// <summary>
        /// Raw command character. Derived headers hide this with their own typed Command built from
        /// the same value.
        /// </summary>
        public char Command { get; }

        public Subcommand Subcommand { get; }

        public DeviceId SourceId { get; }

        public DeviceId DestinationId { get; }

        public SessionId SessionId { get; }

        public PacketId PacketId { get; }
    }
}
