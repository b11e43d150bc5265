namespace CyroRex.PosTerminal.Protocols.Printec.Models
{
    /// <summary>
    /// Numeric outcome codes. There is no value between 1 and 9.
    /// </summary>
    public enum TransactionAuthorizationStatus : byte
    {
        /// <summary>Transaction is approved</summary>
        Approved = 0,

        /// <summary>Transaction declined by authorization central</summary>
        DeclinedByAuthorizationCentral = 1,

        /// <summary>Transacation is generally declined</summary>
        Declined = 9,
    }
}
