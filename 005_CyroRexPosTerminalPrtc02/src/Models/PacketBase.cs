/*
 * Shared base for request and response packets. It holds a header, a field dictionary and the text
 * encoding, and rejects null for any of the three. The constants give derived classes the data
 * field separator and the frame start and end bytes.
 */
namespace CyroRex.PosTerminal.Prtc02.Models
{
    internal abstract class PacketBase
    {
        protected const char DataFieldSeparator = (char)0x1C;

        protected const byte CommandStart = 0x02;
        protected const byte CommandEnd = 0x03;

        protected readonly System.Text.Encoding Encoding;

        public PacketBase(PacketHeader header, PacketData data, System.Text.Encoding encoding)
        {
            this.Data = data ?? throw new System.ArgumentNullException(nameof(data));
            this.Header = header ?? throw new System.ArgumentNullException(nameof(header));
            this.Encoding = encoding ?? throw new System.ArgumentNullException(nameof(encoding));
        }

        public PacketHeader Header { get; }

        public PacketData Data { get; }
    }
}
