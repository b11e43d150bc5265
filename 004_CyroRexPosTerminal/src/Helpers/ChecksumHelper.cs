/*
 * Computes a longitudinal redundancy check byte by XOR-ing all input bytes together.
 */
using System;

namespace CyroRex.PosTerminal.Helpers
{
    internal class ChecksumHelper
    {
        public static byte CalculateLRC(byte[] bytes)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException(nameof(bytes));
            }

            int num = bytes.Length, i = 0;
            byte result = 0;

            while (i < num)
            {
                // For example, bytes 0x02, 0x41, 0x03 give 0x02^0x41 = 0x43, then 0x43^0x03 =
                // 0x40. An empty array gives 0.
                result ^= bytes[i];
                i++;
            }

            return result;
        }
    }
}
