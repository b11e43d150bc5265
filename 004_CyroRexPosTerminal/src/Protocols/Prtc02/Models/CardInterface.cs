namespace CyroRex.PosTerminal.Protocols.Prtc02.Models
{
    /// <summary>
    /// Numeric code for how the card was read. Unknown is 0, so the default value means unknown.
    /// </summary>
    public enum CardInterface
    {
        /// <summary> unknown </summary>
        Unknown = 0,

        /// <summary> magstripe </summary>
        Magstripe = 1,

        /// <summary> chip </summary>
        Chip = 2,

        /// <summary> contactless and magstripe </summary>
        Contactless = 3
    }
}
