/*
 * Serializes a request into a framed byte array: start byte, command id, padded device and session
 * ids, a four-digit content length, optional content, an end byte and an LRC computed by
 * ChecksumHelper from the bytes built so far.
 */
using CyroRex.BrariVo.Helpers;
using System.Linq;
using System.Text;

namespace CyroRex.BrariVo.Models
{
    /// <summary>
    /// Represents a request message sent by Cash Register Device to a POS terminal.
    /// </summary>
    internal class RequestPacket : PacketBase
    {
        public RequestPacket()
            : base()
        {
        }

        public RequestPacket(PacketData data)
            : base(data)
        {
        }

        public RequestCommandId RequestCommandId => (RequestCommandId)CommandId;

        public byte[] GetBytes(Encoding encoding)
        {
            // Content is the fixed-length text followed by one entry per data field, each written
            // as the separator, then the identifier char, then the value; for example, empty fixed
            // text and {A: "12"} give separator, 'A', "12".
            var dataContent = FixedLengthData +
                string.Join("", Data.Select(i =>
                {
                    return $"{(char)DataFieldSeparator}{$"{i.Key}{i.Value}"}";
                }));

            // The length is the character count of the content, written as four digits; for
            // example, 7 becomes "0007".
            var dataLength = dataContent.Length.ToString("0000");

            var sourceDeviceId = this.SourceDeviceId.ToString().PadRight(16);
            var targetDeviceId = this.DestinationDeviceId.ToString().PadRight(16);
            var sessionId = this.SessionId.ToString().PadLeft(8);

            var outputData = new ByteArray(encoding)
            {
                CommandStart,
                CommandId,
                sourceDeviceId,
                targetDeviceId,
                sessionId,
                dataLength
            };

            if (dataContent.Length > 0)
            {
                outputData.Add(dataContent);
            }

            outputData.Add(CommandEnd);

            byte lrc = ChecksumHelper.CalculateLRC(outputData);

            outputData.Add(lrc);

            return outputData.GetBytes();
        }
    }
}
