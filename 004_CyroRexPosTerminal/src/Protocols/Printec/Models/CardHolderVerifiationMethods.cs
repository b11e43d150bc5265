/*
 * Cardholder verification methods, each stored as a character value, such as 'Y' for PIN.
 */
namespace CyroRex.PosTerminal.Protocols.Printec.Models
{
    public enum CardHolderVerifiationMethods
    {
        /// <summary>None</summary>
        None = 'N',

        /// <summary>PIN</summary>
        PIN = 'Y',

        /// <summary>Signature</summary>
        Signature = 'S'
    }
}
