/*
 * Read-only view of a FirstData reply. Each property pulls one optional field from the underlying
 * Message. Result casts the transaction result to TransactionAuthorizationStatus, and the PIN flag
 * becomes a nullable bool.
 */
namespace CyroRex.PosTerminal.Protocols.FirstData.Models
{
    public class FirstDataResponseMessage : FirstDataMessage
    {
        /// <summary>
        /// Transaction result.
        /// </summary>
        public TransactionAuthorizationStatus Result
        {
            get
            {
                // This calls .Value with no check, so reading Result when the reply carries no
                // transaction result throws InvalidOperationException.
                return (TransactionAuthorizationStatus)this.TransactionResult.Value;
            }
        }

        public string AuthorizationCode => this.GetOptionalParameter(OptionalFieldIdentifier.AuthorizationCode);

        /// <summary>
        /// Y is handed to the boolean helper as the marker string.
        /// </summary>
        public bool? PinEntered => this.GetBooleanOptionalParameter(OptionalFieldIdentifier.PinEnteredIndicator, "Y");

        public string CardBrand => this.GetOptionalParameter(OptionalFieldIdentifier.BrandOfCard);

        public string ResponseCode => this.GetOptionalParameter(OptionalFieldIdentifier.ResponseCode);

        public string TextResponse => this.GetOptionalParameter(OptionalFieldIdentifier.TextResponse);

        public string LocalError => this.GetOptionalParameter(OptionalFieldIdentifier.LocalError);
    }
}
