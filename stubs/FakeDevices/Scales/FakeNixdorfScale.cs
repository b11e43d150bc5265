// Stand-in for a Nixdorf scale on a serial line: answers STX 'W' ETX with the weight the test put on it and its status flags.
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace FakeDevices.Scales
{
    public sealed class FakeNixdorfScale : SerialDevice
    {
        public decimal Weight { get; set; }

        public bool IsStable { get; set; } = true;

        protected override void Serve()
        {
            if (ReadByte() != 0x02 || ReadByte() != (byte)'W' || ReadByte() != 0x03)
            {
                return;
            }

            // Flag characters, first is bit 0: unstable, zero, below zero, then tara, under minimum, overload, PROM and calibration errors.
            string flags = (IsStable ? "0" : "1") + (Weight == 0 ? "1" : "0") + (Weight < 0 ? "1" : "0") + new string('0', 9);
            string body = "W" + Math.Abs(Weight).ToString("000.000", CultureInfo.InvariantCulture) + "kg" + flags;
            byte[] bodyBytes = Encoding.ASCII.GetBytes(body);
            byte checksum = bodyBytes.Aggregate((byte)0, (x, b) => (byte)(x ^ b));
            Write(new byte[] { 0x02 }.Concat(bodyBytes).Concat(new byte[] { checksum, 0x03 }).ToArray());
        }
    }
}
