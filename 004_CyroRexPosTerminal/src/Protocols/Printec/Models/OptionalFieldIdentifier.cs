namespace CyroRex.PosTerminal.Protocols.Printec.Models
{
    /// <summary>
    /// Field identifier chars for this protocol. Upper- and lower-case letters are distinct
    /// identifiers, for example 'I' and 's' versus 'S'.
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
        /// Terminal ID
        /// </summary>
        TerminalId = 'D',

        /// <summary>
        /// Transaction Id / TD
        /// Mandatory. 15 characters (alphanumeric). Only CUTE returns it in the Base Functionality Response.
        /// </summary>
        TransactionId = 'I',

        /// <summary>
        /// Local Error
        /// Return code in case of a local failure.
        /// Only two characters in the range of “00” - “99” are allowed. In case of unknown commands the protocol will ignore the commands 
        /// and will respond with the unknown command answer without executing the command.
        /// </summary>
        LocalError = 'L',

        /// <summary>
        /// A flag indicating whether PIN entered or not
        /// 
        /// 'N' for none
        /// 'S' for signature
        /// 'Y' for PIN
        /// </summary>
        CardHolderVerifiationMethod = 'P',

        /// <summary>Response code</summary>
        ResponseCode = 'R',

        /// <summary>Text response</summary>
        TextResponse = 'T',

        /// <summary>Protocol version</summary>
        ProtocolVersion = 'V',

        /// <summary>
        /// Variable symbol
        /// It is created by the use case  and it is shown on the cardholder’s receipt and can be found in the reconciliation 
        /// reporton backoffice and in the integration between backoffice and back system.With this variable symbol the cardholder, 
        /// the merchant and the Back Office Operator are able to search for a specific transaction on:
        /// Cardholder receipt
        /// Backoffice reconciliation report
        /// Integration between Backoffice and backend system
        /// </summary>
        VariableSymbol = 's',

        /// <summary>
        /// Card hash field.
        /// </summary>
        CardHash = 'H',

        /// <summary>
        /// Application identifier field. Lower-case 'a' is distinct from AuthorizationCode 'A'.
        /// </summary>
        ApplicationId = 'a',

        /// <summary>
        /// Totals and subtotals field.
        /// </summary>
        TotalsAndSubtotals = 'n',

        /// <summary>
        /// Transaction number field.
        /// </summary>
        TransactionNumber = 'M',

        /// <summary>
        /// Transaction timestamp field. Lower-case 't' is distinct from TextResponse 'T'.
        /// </summary>
        TransactionTimestamp = 't',

        /// <summary>
        /// Transaction amount field. Lower-case 'c' is distinct from CardNumber 'C'.
        /// </summary>
        TransactionAmount = 'c',

        /// <summary>
        /// Dedicated file name field.
        /// </summary>
        DedicatedFileName = 'f',

        /// <summary>
        /// Application label field.
        /// </summary>
        ApplicationLabel = 'l',

        /// <summary>
        /// Receipt text field. Lower-case 'r' is distinct from ResponseCode 'R'.
        /// </summary>
        ReceiptText = 'r'
    }
}
