/*
 * Lets any byte sequence get its LRC by copying it into an array and passing it to ChecksumHelper.
 */
using System.Collections.Generic;
using System.Linq;

namespace CyroRex.PosTerminal.Prtc02.Helpers
{
    internal static class ChecksumExtensions
    {
        public static byte CalculateLRC(this IEnumerable<byte> self)
        {
            return ChecksumHelper.CalculateLRC(self.ToArray());
        }
    }
}
