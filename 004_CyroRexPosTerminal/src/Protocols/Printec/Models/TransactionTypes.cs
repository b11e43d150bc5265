namespace CyroRex.PosTerminal.Protocols.Printec.Models
{
    /// <summary>
    /// Char codes for the operation requested. 't' and 'r' differ from 'T' and 'R' only by case.
    /// </summary>
    public enum TransactionTypes
    {
        /// <summary>New transaction</summary>
        Sale = 'S',

        /// <summary>Refund transaction</summary>
        Refund = 'R',

        /// <summary>Reversal of a approved but afterwards unwanted transaction</summary>
        Cancellation = 'C',
        /// <summary>
        /// Closure request.
        /// </summary>
        Closure = 'T',

        /// <summary>
        /// Subtotals request. Lower-case 't' is distinct from Closure 'T'.
        /// </summary>
        Subtotals = 't',

        /// <summary>
        /// Request for the result of the previous transaction. Lower-case 'r' is distinct from
        /// Refund 'R'.
        /// </summary>
        PreviousTransactionResult = 'r', // DTP

        /// <summary>
        /// List all transactions executed on this terminal
        /// </summary>
        TransactionList = 'L',

        /// <summary>
        /// Loyalty Transactions
        /// </summary>
        LoyaltyTransaction = 'Y'
    }
}
