/*
 * Field dictionary for incoming response packets. It adds nothing to PacketData except a distinct
 * type.
 */
using System.Collections.Generic;

namespace CyroRex.PosTerminal.Prtc02.Models
{
    internal sealed class ResponsePacketData : PacketData
    {
        public ResponsePacketData(IDictionary<PacketDataFieldIdentifier, string> data)
            : base(data)
        {
        }
    }
}
