/*
 * Immutable routing state for one PRTC02 packet. Next returns a copy with the same source,
 * terminal and session ids and PacketId raised by one, so packet 5 gives 6. The original is left
 * unchanged.
 */
namespace CyroRex.PosTerminal.Protocols.Prtc02.Models
{
    public class Prtc02SessionPacketHeader
    {
        public Prtc02SessionPacketHeader(string sourceId, int terminalId, int sessionId, int packetId)
        {
            this.SourceId = sourceId;
            this.TerminalId = terminalId;
            this.SessionId = sessionId;
            this.PacketId = packetId;
        }

        public string SourceId { get; }

        public int TerminalId { get; }

        public int SessionId { get; }

        public int PacketId { get; }

        public Prtc02SessionPacketHeader Next()
        {
            return new Prtc02SessionPacketHeader(this.SourceId, this.TerminalId, this.SessionId, this.PacketId + 1);
        }
    }
}
