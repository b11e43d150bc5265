/*
 * Holds the values of a PRTC02 request header. Protocol name and version are fixed at PRTC and 2,
 * and the caller supplies the command and subcommand. The routing ids are copied from a session
 * packet header, whose TerminalId becomes DestinationId.
 */
using System;

namespace CyroRex.PosTerminal.Protocols.Prtc02.Models
{
    public class Prtc02RequestMessageHeader
    {
        /// <summary>
        /// Subcommand defaults to None. A null packet header throws ArgumentNullException before
        /// anything is set.
        /// </summary>
        public Prtc02RequestMessageHeader(Prtc02SessionPacketHeader packetHeader, Prtc02Command command, Prtc02Subcommand subCommand = Prtc02Subcommand.None)
        {
            if (packetHeader == null)
            {
                throw new ArgumentNullException(nameof(packetHeader));
            }

            this.ProtocolName = "PRTC";
            this.ProtocolVersion = 2;
            this.Command = command;
            this.Subcommand = subCommand;

            this.SourceId = packetHeader.SourceId;
            this.DestinationId = packetHeader.TerminalId;
            this.SessionId = packetHeader.SessionId;
            this.PacketId = packetHeader.PacketId;
        }

        public string ProtocolName { get; }

        public int ProtocolVersion { get; }

        public Prtc02Command Command { get; }

        public Prtc02Subcommand Subcommand { get; }

        public string SourceId { get; }

        public int DestinationId { get; }

        /// <summary>
        /// Unlike the other values, SessionId and PacketId can be changed after construction.
        /// Prtc02RequestMessage turns them into text in its constructor, so later changes do not
        /// reach a request that already exists.
        /// </summary>
        public int SessionId { get; set; }

        public int PacketId { get; set; }
    }
}
