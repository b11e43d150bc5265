/*
 * Header for outgoing packets that keeps the command as a RequestCommandId. The base class stores
 * the same command cast to its character.
 */
namespace CyroRex.PosTerminal.Prtc02.Models
{
    internal sealed class RequestPacketHeader : PacketHeader
    {
        public RequestPacketHeader(
            ProtocolName protocolName,
            ProtocolVersion protocolVersion,
            RequestCommandId command,
            Subcommand subcommand,
            DeviceId sourceId,
            DeviceId destinationId,
            SessionId sessionId,
            PacketId packetId)
            : base(protocolName, protocolVersion, (char)command, subcommand, sourceId, destinationId, sessionId, packetId)
        {
            this.Command = command;
        }

        /// <summary>
        /// The new modifier hides the base char Command. Code typed as RequestPacketHeader sees the
        /// enum, while code holding a PacketHeader sees the char.
        /// </summary>
        public new RequestCommandId Command { get; }
    }
}
