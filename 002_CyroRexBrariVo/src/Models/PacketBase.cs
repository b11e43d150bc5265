/*
 * Shared header fields and data field dictionary for request and response packets, plus the
 * framing byte values that both directions use.
 */
namespace CyroRex.BrariVo.Models
{
    internal abstract class PacketBase
    {
        protected const byte CommandStart = 0x2;
        protected const byte CommandEnd = 0x3;
        protected const byte DataFieldSeparator = 0x1C;

        public PacketBase()
        {
            this.Data = new PacketData();
            this.FixedLengthData = string.Empty;
        }

        internal PacketBase(PacketData data)
        {
            // Copies the entries of the given dictionary, so later adds or removes on either
            // dictionary don't affect the other.
            this.Data = new PacketData(data);
            this.FixedLengthData = string.Empty;
        }

        public byte CommandId { get; set; }
        public DeviceId SourceDeviceId { get; set; }
        public DeviceId DestinationDeviceId { get; set; }
        public SessionId SessionId { get; set; }
        public string FixedLengthData { get; set; }
        public PacketData Data { get; }
    }
}
