/*
 * Computes the XOR checksums used in scale frames and the EAN-13 check digit used in barcode
 * payloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyroRex.PosScale.Helpers
{
    internal static class ChecksumHelper
    {
        public static byte CalculateXorChecksum(IReadOnlyList<byte> data)
        {
            return CalculateXorChecksum(data, 0, unchecked((uint)data.Count));
        }

        /// <summary>
        /// XORs count bytes starting at offset; for bytes 0x31, 0x32 the result is 0x03, and a
        /// count of zero returns 0.
        /// </summary>
        public static byte CalculateXorChecksum(IReadOnlyList<byte> data, uint offset, uint count)
        {
            if (data is null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            byte checksum = default(byte);

            uint position = unchecked(offset + count);

            for (int index = unchecked((int)offset); index < position; index++)
            {
                checksum ^= data[index];
            }

            return checksum;
        }

        /// <summary>
        /// Validates by rebuilding the full 13-character code from its first 12 digits and
        /// comparing whole strings, so the last character must equal the computed check digit.
        /// </summary>
        public static bool IsEan13ChecksumValid(string data)
        {
            if (string.IsNullOrEmpty(data) || data.Length != 13)
            {
                throw new ArgumentException("Expected length of data is 13", nameof(data));
            }

            string checksum = CalculateEan13Checksum(data.Substring(0, 12));

            bool valid = data == checksum;

            return valid;
        }

        /// <summary>
        /// Returns the 12 digits with the check digit appended rather than the digit alone.
        /// </summary>
        public static string CalculateEan13Checksum(string data)
        {
            if (string.IsNullOrEmpty(data) || data.Length != 12)
            {
                throw new ArgumentException("Expected length of data is 12", nameof(data));
            }

            if (data.Any(c => !char.IsDigit(c)))
            {
                throw new ArgumentException("Barcode data can contain only numeric characters", nameof(data));
            }

            int checksum = 0;
            // Digits at even indexes weigh 1 and those at odd indexes weigh 3.
            byte[] multipliers = new byte[] { 1, 3, 1, 3, 1, 3, 1, 3, 1, 3, 1, 3 };

            for (byte i = 0; i < 12; i++)
            {
                checksum += int.Parse(data[i].ToString()) * multipliers[i];
            }

            // The check digit is the amount needed to reach the next multiple of ten; a weighted
            // sum of 59 gives 1, while a sum of 60 gives 10, which the next step turns into 0.
            checksum = 10 - (checksum % 10);

            if (checksum == 10)
            {
                checksum = 0;
            }

            data += checksum.ToString();

            return data;
        }
    }
}
