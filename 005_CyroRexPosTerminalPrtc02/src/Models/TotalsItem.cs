using System;
using System.Linq;

namespace CyroRex.PosTerminal.Prtc02.Models
{
    /// <summary>
    /// Represents a single item of totals.
    /// </summary>
    public sealed class TotalsItem
    {
        /// <summary>
        /// Initializes an instance of <see cref="TotalsItem"/>.
        /// </summary>
        public TotalsItem(string id, int debitCount, ulong debitAmount, int creditCount, ulong creditAmount)
        {
            Id = id;
            DebitCount = debitCount;
            DebitAmount = debitAmount;
            CreditCount = creditCount;
            CreditAmount = creditAmount;
        }

        /// <summary>
        /// Returns the total item identifier.
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// Returns<br/>
        /// a) the number of debit and credit operations if the identifier is <c>D</c> or <br/>
        /// b) the number of cash operations in case if the identifier is the value of 0x00-0xff.
        /// </summary>
        public int DebitCount { get; }

        /// <summary>
        /// a) the sum of debit operations if the identifier is <c>D</c> or<br/>
        /// b) sum of cash payments in case if the identifier is the value 0x00-0xff.
        /// </summary>
        public ulong DebitAmount { get; }

        /// <summary>
        /// a) the number of debit and credit operations if the identifier is <c>D</c> or <br/>
        /// b) the sum of cash cancellations cash register if id is not equal to <c>D</c>.
        /// </summary>
        public int CreditCount { get; }

        /// <summary>
        /// a) the sum of debit operations if the identifier is <c>D</c> or<br/>
        /// b) sum of cash payments in case if the identifier is the value<c> 0x00-0xff</c>.
        /// </summary>
        public ulong CreditAmount { get; }

        /// <summary>
        /// Returns the total number of all transactions of the specified <see cref="Id"/>.
        /// </summary>
        public int Count => DebitCount + CreditCount;

        /// <summary>
        /// Parses one item in the form "id:count,amount,count,amount", for example
        /// "D:3,12550,1,500" gives id D, debit 3 for 12550 and credit 1 for 500.
        /// </summary>
        internal static TotalsItem Create(string data)
        {
            if (string.IsNullOrWhiteSpace(data))
            {
                throw new ArgumentException($"'{nameof(data)}' cannot be null or whitespace.", nameof(data));
            }

            // The identifier ends at the first colon; any later colons stay in the counter part.
            var separatorIndex = data.IndexOf(':');

            // Surrounding spaces are trimmed so " D " and "D" give the same identifier.
            var id = data.Substring(0, separatorIndex).Trim();

            // Every counter must parse as an unsigned number; a negative or non-numeric value
            // throws a format or overflow exception from ulong.Parse.
            var counters = data.Substring(separatorIndex + 1)
                               .Split(',')
                               .Select(ulong.Parse)
                               .ToList();

            // Exactly four counters are required. The counts are cast to int unchecked, so a count
            // above int.MaxValue wraps rather than throwing.
            return counters.Count == 4 ?
                new TotalsItem(id, (int)counters[0], counters[1], (int)counters[2], counters[3]) :
                throw new InvalidOperationException("Unexpected totals item format.");
        }
    }
}
