// Stand-in for the link layer of a serial card terminal (ENQ/ACK, STX..ETX+LRC frames, 0x21 to ask for a resend); the subclasses answer each request.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace FakeDevices.Terminals
{
    public abstract class FakeSerialTerminal : SerialDevice
    {
        protected const char FieldSeparator = (char)0x1C;

        private const byte Enquiry = 0x05;
        private const byte Ack = 0x06;
        private const byte Resend = 0x21;
        private int transactionNumber;
        private bool enquiryPending;

        /// <summary>What the card can still pay; a sale above it is declined.</summary>
        public ulong AvailableFunds { get; set; } = ulong.MaxValue;

        /// <summary>Line noise: the next reply goes out once with a bad checksum.</summary>
        public bool CorruptNextReply { get; set; }

        /// <summary>Answers the text between STX and ETX of a request with the text of the reply.</summary>
        protected abstract string Answer(string request);

        /// <summary>Takes a sale from the card: the transaction number when approved, null when declined.</summary>
        protected string Charge(ulong amount)
        {
            if (amount > AvailableFunds)
            {
                return null;
            }

            AvailableFunds -= amount;
            return (++transactionNumber).ToString("D6");
        }

        /// <summary>The optional fields after the first separator, by their identifier.</summary>
        protected static Dictionary<char, string> Fields(string text) =>
            text.Split(FieldSeparator).Skip(1).Where(f => f.Length > 0).ToDictionary(f => f[0], f => f.Substring(1));

        protected override void Serve()
        {
            if (!enquiryPending && ReadByte() != Enquiry)
            {
                return;
            }

            enquiryPending = false;

            Write(Ack);

            string request;
            while ((request = ReadFrame()) == null)
            {
                Write(Resend);
            }

            Write(Ack);

            byte[] reply = Encoding.ASCII.GetBytes("\x02" + Answer(request) + "\x03 ");
            reply[reply.Length - 1] = Lrc(reply.Skip(1).Take(reply.Length - 2));

            for (int attempt = 0; attempt < 3; attempt++)
            {
                byte[] sent = (byte[])reply.Clone();
                if (CorruptNextReply)
                {
                    CorruptNextReply = false;
                    sent[sent.Length - 1] ^= 0xFF;
                }

                Write(sent);
                byte answer = ReadByte();
                if (answer != Resend)
                {
                    // The host clears its output buffer before its next enquiry, which can drop its last ACK:
                    // a new enquiry takes the reply as received too.
                    enquiryPending = answer == Enquiry;
                    return;
                }
            }
        }

        private string ReadFrame()
        {
            while (ReadByte() != 0x02)
            {
            }

            var content = new List<byte>();
            byte value;
            do
            {
                content.Add(value = ReadByte());
            } while (value != 0x03);

            return ReadByte() == Lrc(content) ? Encoding.ASCII.GetString(content.ToArray(), 0, content.Count - 1) : null;
        }

        private static byte Lrc(IEnumerable<byte> bytes) => bytes.Aggregate((byte)0, (x, b) => (byte)(x ^ b));
    }
}
