/*
 * Builds the byte frame sent to the terminal from an ordered list of string parameters. Packet
 * takes a snapshot of the parameters into its own list. RequestPacket then frames them with start
 * and end bytes, a leading TRANS field and a trailing XOR checksum.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace CyroRex.PosTerminal.Dranonix
{
    internal abstract class Packet
    {
        protected readonly IReadOnlyList<string> parameters;

        protected const char MessageParamSeparator = '\\';
        protected const byte CommandStart = 2;
        protected const byte CommandEnd = 3;

        public Packet(IEnumerable<string> parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException(nameof(parameters));
            }

            // Copying once means later changes to the caller's sequence do not alter the packet.
            this.parameters = new List<string>(parameters);
        }
    }

    internal sealed class RequestPacket : Packet
    {
        private const string FirstParamValue = "TRANS";

        public RequestPacket(IEnumerable<string> parameters)
            : base(parameters)
        {
        }

        public byte[] GetCommandBytes(Encoding encoding)
        {
            if (encoding == null)
            {
                throw new ArgumentNullException(nameof(encoding));
            }

            var builder = new ByteArrayBuilder(encoding)
                .Add(CommandStart);

            if (this.parameters.Count > 0)
            {
                builder.Add(FirstParamValue).Add(MessageParamSeparator);

                foreach (var param in this.parameters)
                {
                    // A null parameter adds no bytes but still gets its separator, so it is sent
                    // as an empty field.
                    builder.Add(param).Add(MessageParamSeparator);
                }
            }

            builder.Add(CommandEnd);

            // The checksum covers every byte after the start byte, the end byte included. With no
            // parameters the bytes are 2 and 3, the LRC is 3, and the frame is 2, 3, 3.
            var lrc = ChecksumHelper.CalculateLRC(builder, 1, null);

            builder.Add(lrc);

            return builder.Build();
        }
    }
}
