/*
 * Builds a Printec request. The fixed parameters are the transaction type character, then the
 * loyalty type character if one is given, then the amount if one is given. The two shorter
 * constructors chain into the full one and pass null for the parts they omit.
 */
using System;

namespace CyroRex.PosTerminal.Protocols.Printec.Models
{
    public class PrintecRequestMessage : PrintecMessage
    {
        public PrintecRequestMessage(TransactionTypes transactionType)
            : this(transactionType, null, null)
        { }

        public PrintecRequestMessage(TransactionTypes transactionType, ulong amount)
            : this(transactionType, null, amount)
        { }

        public PrintecRequestMessage(TransactionTypes transactionType, LoyaltyTransactionTypes? loyaltyTransactionType = null, ulong? amount = null)
        {
            this.TransactionType = transactionType;
            this.Amount = amount;
            this.LoyaltyTransactionType = loyaltyTransactionType;

            // Positions shift when optional parts are absent. A loyalty call with amount 500 gives
            // three entries, while a closure gives only the type character.
            this.FixedParameters.Add(Convert.ToString((char)this.TransactionType));

            if (loyaltyTransactionType.HasValue)
            {
                this.FixedParameters.Add(Convert.ToString((char)loyaltyTransactionType.Value));
            }

            if (amount.HasValue)
            {
                this.FixedParameters.Add(amount.ToString());
            }
        }

        public ulong? Amount { get; }

        public TransactionTypes TransactionType { get; }

        public LoyaltyTransactionTypes? LoyaltyTransactionType { get; }

        public ulong? TransactionNumber
        {
            get => this.GetNumericOptionalParameter(OptionalFieldIdentifier.TransactionNumber);
            // TransactionNumber is an optional field, not a fixed one. D1 adds no padding, so 12
            // stays 12.
            set => this.SetNumericOptionalParameter(OptionalFieldIdentifier.TransactionNumber, value, "D1");
        }
    }
}
