/*
 * Computes a longitudinal redundancy check as the XOR of all the bytes it is given.
 */
using System;
using System.Collections.Generic;

namespace CyroRex.PosTerminal.Prtc02.Helpers
{
    internal static class ChecksumHelper
    {
        public static byte CalculateLRC(IReadOnlyList<byte> bytes)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException(nameof(bytes));
            }

            var dataLength = bytes.Count;

            byte lrc = 0;

            for (var i = 0; i < dataLength; ++i)
            {
                // Example: for 0x31, 0x32 and 0x03, 0x31^0x32 gives 0x03, and 0x03^0x03 gives
                // 0x00. An empty list returns 0.
                lrc ^= bytes[i];
            }

            return lrc;
        }
    }
}
