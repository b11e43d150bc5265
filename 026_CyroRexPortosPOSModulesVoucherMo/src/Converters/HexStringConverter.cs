/*
 * Converts between hex text and bytes: VoucherService decodes its configured API key into HMAC key
 * bytes here and writes the computed signature back out as lowercase hex.
 */
namespace CyroRex.Portos.POS.Modules.VoucherModule.Converters
{
    using System;
    using System.Text;

    internal class HexStringConverter
    {
        public static byte[] ToByteArrayFromHexString(string hex)
        {
            if (string.IsNullOrEmpty(hex))
            {
                throw new ArgumentNullException(nameof(hex));
            }

            int length = hex.Length;
            // Two characters make one byte, so "0aff" gives {0x0A, 0xFF}; an odd length makes the
            // last Substring call throw.
            byte[] data = new byte[length / 2];

            for (int i = 0; i < length; i += 2)
            {
                data[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
            }

            return data;
        }

        public static string ToStringFromByteArray(byte[] ba)
        {
            StringBuilder hex = new StringBuilder(ba.Length * 2);

            foreach (byte b in ba)
            {
                hex.AppendFormat("{0:x2}", b);
            }

            return hex.ToString();
        }
    }
}
