namespace CyroRex.PosTerminal.Protocols.FirstData.Models
{
    /// <summary>
    /// Each char value is sent as the transaction type code.
    /// </summary>
    public enum TransactionTypes
    {
        /// <summary>New transaction</summary>
        Sale = 'S',

        /// <summary>Refund transaction</summary>
        Refund = 'R',

        /// <summary>Reversal of a approved but afterwards unwanted transaction</summary>
        Cancellation = 'C'
    }
}
