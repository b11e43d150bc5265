/*
 * Field dictionary for outgoing request packets. It adds nothing to PacketData except a distinct
 * type.
 */
using System.Collections.Generic;

namespace CyroRex.PosTerminal.Prtc02.Models
{
    internal sealed class RequestPacketData : PacketData
    {
        public RequestPacketData(IDictionary<PacketDataFieldIdentifier, string> data)
            : base(data)
        {
        }
    }
}
