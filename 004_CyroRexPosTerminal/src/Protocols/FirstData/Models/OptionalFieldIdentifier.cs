namespace CyroRex.PosTerminal.Protocols.FirstData.Models
{
    /// <summary>
    /// Values are the single char that follows the field separator to name an optional field. The
    /// char codes are written on the wire, so members must not be renumbered.
    /// </summary>
    public enum OptionalFieldIdentifier
    {
        /// <summary>
        /// Authorization Code
        /// </summary>
        AuthorizationCode = 'A',

        /// <summary>
        /// Brand of card
        /// </summary>
        BrandOfCard = 'B',

        /// <summary>
        /// Card Number
        /// </summary>
        CardNumber = 'C',

        /// <summary>
        /// Transaction Id / TD
        /// It is created by the POS Terminal. Potential use is as search key for the
        /// transaction.Not mandatory. 15 characters (alphanumeric). Only CUTE returns it in the Base Functionality Response.
        /// </summary>
        TransactionIdentifier = 'I',

        /// <summary>
        /// Local Error
        /// Return code in case of a local failure.
        /// Only two characters in the range of “00” - “99” are allowed. In case of unknown commands the protocol will ignore the commands 
        /// and will respond with the unknown command answer without executing the command.
        /// </summary>
        LocalError = 'L',

        /// <summary>
        /// PIN entered indicator
        /// A flag indicating PIN was entered
        /// 
        /// '0' - not entered
        /// '1' - entered
        /// </summary>
        PinEnteredIndicator = 'P',

        /// <summary>Response code</summary>
        ResponseCode = 'R',

        /// <summary>Text response</summary>
        TextResponse = 'T',

        /// <summary>Protocol version</summary>
        ProtocolVersion = 'V',

        /// <summary>Referenz</summary>
        Referenz = 'F'
    }
}
