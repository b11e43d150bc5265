namespace CyroRex.PosTerminal.Protocols.Prtc02.Models
{
    /// <summary>
    /// Char code for which receipt copy is meant.
    /// </summary>
    public enum PrintType
    {
        /// <summary> customer receipt </summary>
        Customer = 'C',

        /// <summary> merchant receipt </summary>
        Merchant = 'M',
    }
}
