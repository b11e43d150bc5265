/*
 * Parses the fixed 26-character Printec totals field into sale and refund counts and amounts.
 */
using System;

namespace CyroRex.PosTerminal.Protocols.Printec.Models
{
    public struct ClosureTotals
    {
        public ulong SalesCount { get; private set; }

        public ulong SalesAmount { get; private set; }

        public ulong RefundsCount { get; private set; }

        public ulong RefundsAmount { get; private set; }

        /// <summary>
        /// The layout is a 4-digit count, a 9-digit amount, a 4-digit count and a 9-digit amount.
        /// For 00030000015000001000000250 the result is 3 sales of 1500 and 1 refund of 250. An
        /// empty string also throws ArgumentNullException, and non-digit text makes ulong.Parse
        /// throw.
        /// </summary>
        internal static ClosureTotals Parse(string data)
        {
            if (String.IsNullOrEmpty(data))
            {
                throw new ArgumentNullException(nameof(data));
            }

            if (data.Length != 26)
            {
                throw new ArgumentException($"Invalid totals length. Expected 26, got: {data.Length}.", nameof(data));
            }

            return new ClosureTotals
            {
                SalesCount = ulong.Parse(data.Substring(0, 4)),
                SalesAmount = ulong.Parse(data.Substring(4, 9)),
                RefundsCount = ulong.Parse(data.Substring(13, 4)),
                RefundsAmount = ulong.Parse(data.Substring(17, 9)),
            };
        }
    }
}
