namespace CyroRex.PosTerminal.Protocols.FirstData.Models
{
    /// <summary>
    /// The numeric value is the transaction outcome. The values leave gaps between 3 and 9, so do
    /// not assume they run in sequence.
    /// </summary>
    public enum TransactionAuthorizationStatus : byte
    {
        /// <summary>Transaction is approved</summary>
        Approved = 0,

        /// <summary>Transacation is declined</summary>
        Declined = 1,

        /// <summary>Transaction reversed</summary>
        Reversed = 2,

        /// <summary>Transaction cancelled</summary>
        Cancelled = 3,

        /// <summary>Any error occured</summary>
        Error = 9
    }
}
