/*
 * Builds a FirstData request whose fixed parameters are the transaction type as one character,
 * then the amount as plain decimal text.
 */
using System;

namespace CyroRex.PosTerminal.Protocols.FirstData.Models
{
    internal class FirstDataRequestMessage : FirstDataMessage
    {
        public FirstDataRequestMessage(ulong amount, TransactionTypes transactionType)
        {
            this.Amount = amount;
            this.TransactionType = transactionType;

            // Order matters: the type comes first, then the amount. A sale of 1250 adds the Sale
            // character, then "1250".
            this.FixedParameters.Add(Convert.ToString((char)this.TransactionType));
            this.FixedParameters.Add(amount.ToString());
        }

        /// <summary>
        /// Transaction type.
        /// </summary>
        public TransactionTypes TransactionType { get; }

        /// <summary>
        /// Payment amount.
        /// </summary>
        public ulong Amount { get; }
    }
}
