namespace CyroRex.PosTerminal.Protocols.Prtc02.Models
{
    /// <summary>
    /// The overall result code. Only 0 means success, and there is no value between 1 and 9.
    /// </summary>
    public enum TransactionResult
    {
        /// <summary> Success </summary>
        Success = 0,

        /// <summary> Denied, invalid card </summary>
        Declined = 1,

        /// <summary> Error </summary>
        Error = 9
    }
}
