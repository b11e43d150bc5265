/*
 * Parses pushed text as an EAN-13 code carrying a product code and a weight. The leading run of
 * digits after trimming must be exactly 13 long, pass the check digit, and begin with 26 to 29.
 */
using CyroRex.PosScale.Abstraction;
using CyroRex.PosScale.Helpers;
using System;
using System.Globalization;
using System.Linq;

namespace CyroRex.PosScale.Protocols.UniproxChecksum
{
    internal sealed class UniproxChecksumObservableScaleProtocol : IObservableScaleProtocol<UniproxChecksumData>
    {
        public static IObservableScaleProtocol<UniproxChecksumData> Instance { get; } = new UniproxChecksumObservableScaleProtocol();
        public static int PayloadLength = 15;

        private readonly IFormatProvider formatProvider;

        public UniproxChecksumObservableScaleProtocol(IFormatProvider formatProvider = null)
        {
            this.formatProvider = formatProvider ?? CultureInfo.InvariantCulture;
        }

        public UniproxChecksumData Parse(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                throw new InvalidOperationException("Non-empty data expected.");
            }

            string trimmedData = data.Trim();
            // Only the leading digits count, so trailing terminators or other text after them are
            // ignored.
            string significantData = new string(trimmedData.TakeWhile(i => char.IsDigit(i)).ToArray());

            if (significantData.Length != 13)
            {
                throw new InvalidOperationException("Expected 13 numeric characters.");
            }

            bool isChecksumValid = ChecksumHelper.IsEan13ChecksumValid(significantData);
            if (!isChecksumValid)
            {
                throw new InvalidOperationException("Invalid EAN13 checksum.");
            }

            string prefix = significantData.Substring(0, 2);
            switch (prefix)
            {
                case "26":
                case "27":
                case "28":
                case "29":
                    break;

                default:
                    throw new InvalidOperationException("Received data does not start with expected prefix: 26, 27, 28 or 29.");
            }

            // For "2612345012501": the product code is digits 0 to 5, 261234 including the prefix;
            // digit 6 is skipped; digits 7 to 11, "01250", give 1250 grams; the last digit is the
            // check digit.
            int productCode = int.Parse(significantData.Substring(0, 6), formatProvider);
            uint weight = uint.Parse(significantData.Substring(7, 5), formatProvider);

            return new UniproxChecksumData(productCode, weight);
        }
    }
}
