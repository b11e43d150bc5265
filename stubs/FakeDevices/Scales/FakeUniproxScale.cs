// Stand-in for a scale that pushes EAN-13 weighed-goods codes over a serial line (Uniprox checksum format).
using System.Linq;
using System.Text;

namespace FakeDevices.Scales
{
    public sealed class FakeUniproxScale : SerialDevice
    {
        /// <summary>Pushes the code of a weighed product: six digits of product code (with its 26-29 prefix), a 0, five digits of grams, the check digit.</summary>
        public void Push(int productCode, int grams)
        {
            string code = productCode.ToString("D6") + "0" + grams.ToString("D5");
            int sum = code.Select((c, i) => (c - '0') * (i % 2 == 0 ? 1 : 3)).Sum();
            Send(code + (10 - sum % 10) % 10);
        }

        /// <summary>Sends one code as it stands, ended by CR LF.</summary>
        public void Send(string code)
        {
            Write(Encoding.ASCII.GetBytes(code + "\r\n"));
        }

        protected override void Serve()
        {
            ReadByte(); // the scale only pushes; anything the host sends is ignored
        }
    }
}
