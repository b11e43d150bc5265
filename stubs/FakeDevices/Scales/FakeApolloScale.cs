// Stand-in for an Apollo scale on a serial line: answers the connection check and the measure command with the weight the test put on it.
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace FakeDevices.Scales
{
    public sealed class FakeApolloScale : SerialDevice
    {
        /// <summary>The weight on the scale in kilograms; null means no product (the scale answers NAK).</summary>
        public decimal? Weight { get; set; }

        public bool IsStable { get; set; } = true;

        protected override void Serve()
        {
            switch (ReadByte())
            {
                case 0x05: // ENQ: connection check
                    Write(0x06);
                    break;

                case 0x11: // DC1: measure
                    if (Weight is decimal weight)
                    {
                        string body = (IsStable ? "S" : "U") + (weight < 0 ? "-" : " ") +
                            Math.Abs(weight).ToString("00.000", CultureInfo.InvariantCulture) + "kg";
                        byte[] bodyBytes = Encoding.ASCII.GetBytes(body);
                        byte checksum = bodyBytes.Aggregate((byte)0, (x, b) => (byte)(x ^ b));
                        Write(new byte[] { 0x01, 0x02 }.Concat(bodyBytes).Concat(new byte[] { checksum, 0x03, 0x04 }).ToArray());
                    }
                    else
                    {
                        Write(0x15);
                    }
                    break;
            }
        }
    }
}
