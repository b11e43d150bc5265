using System.Collections.Generic;

namespace CyroRex.BrariVo.Models
{
    /// <summary>
    /// Dictionary where the key is data field identifier (<see cref="DataFieldIdentifier"/>),
    /// and value is data field content.
    /// </summary>
    internal sealed class PacketData : Dictionary<char, string>
    {
        /// <summary>
        /// Each identifier occurs once, so a repeated identifier in a response keeps only the last
        /// value.
        /// </summary>
        public PacketData(IDictionary<char, string> data) : base(data) { }
        public PacketData(PacketData data) : base(data) { }
        public PacketData() : base() { }
    }
}
