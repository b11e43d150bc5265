using CyroRex.PosTerminal.Prtc02.Models.Packets;
using System;

namespace CyroRex.PosTerminal.Prtc02.Models
{
    /// <summary>
    /// Represents a result of card non-cash payment operation.
    /// </summary>
    public sealed class CardPaymentResult : ResultBase
    {
        /// <summary>
        /// Kept separately from the base class copy so the card specific fields below can be read
        /// from the same parsed data.
        /// </summary>
        private readonly ResponsePacket response;

        /// <summary>
        /// Initializes an instance of <see cref="CardPaymentResult"/>.
        /// </summary>
        /// <param name="response">Response packet.</param>
        internal CardPaymentResult(ResponsePacket response) : base(response)
        {
            // The base constructor runs first and already rejects null, so this check is reached
            // only with a non-null packet.
            this.response = response ?? throw new ArgumentNullException(nameof(response));
        }

        /// <summary>
        /// Returns the authorization code received from the host or the bank processing center. <br/>
        /// Returns <c>null</c> if was not returned from the terminal.
        /// </summary>
        public string AuthorizationCode => this.response.Data.GetStringOrNull(PacketDataFieldIdentifier.AuthorizationCode);

        /// <summary>
        /// Returns whether the PIN was entered. <br/>
        /// Returns <c>null</c> if was not returned from the terminal.
        /// </summary>
        public bool? PinEntered => this.response.Data.GetBooleanOrNull(PacketDataFieldIdentifier.PinEntered, "Y");

        /// <summary>
        /// Returns whether the signature was correct. <br/>
        /// Returns <c>null</c> if was not returned from the terminal.
        /// </summary>
        public bool? Signature => this.response.Data.GetBooleanOrNull(PacketDataFieldIdentifier.Signature, "Y");

        /// <summary>
        /// Returns the payment card brand. <br/>
        /// Returns <c>null</c> if was not returned from the terminal.
        /// </summary>
        public string CardBrand => this.response.Data.GetStringOrNull(PacketDataFieldIdentifier.CardBrand);

        /// <summary>
        /// Returns the response code received from the host. <br/>
        /// Returns <c>null</c> if was not returned from the terminal.
        /// </summary>
        public string HostResponseCode => this.response.Data.GetStringOrNull(PacketDataFieldIdentifier.ResponseCode);

        /// <summary>
        /// Returns a date and time of the approval by the host. <br/>
        /// Returns <c>null</c> if was not returned from the terminal.
        /// </summary>
        public DateTime? ApprovedAt => this.response.Data.GetDateTimeOptionalParameter(PacketDataFieldIdentifier.TimeStamp, "yyyyMMddHHmmss");

        /// <summary>
        /// Returns the variable symbol. <br/>
        /// Returns <c>null</c> if was not returned from the terminal.
        /// </summary>
        public string VariableSymbol => this.response.Data.GetStringOrNull(PacketDataFieldIdentifier.VariableSymbol);

        /// <summary>
        /// Returns the ID of a transaction. <br/>
        /// Returns <c>null</c> if was not returned from the terminal.
        /// </summary>
        public string TransactionId => this.response.Data.GetStringOrNull(PacketDataFieldIdentifier.TransactionId);

        /// <summary>
        /// Returns the card type. <br/>
        /// Returns <c>null</c> if was not returned from the terminal.
        /// </summary>
        public CardType? CardType => this.response.Data.GetCharEnumOrNull<CardType>(PacketDataFieldIdentifier.CardType);

        /// <summary>
        /// Returns the card interface. <br/>
        /// Returns <c>null</c> if was not returned from the terminal.
        /// </summary>
        public CardInterface? CardInterface => this.response.Data.GetNumericEnumOrNull<CardInterface>(PacketDataFieldIdentifier.CardInterface);

        /// <summary>
        /// Returns the amount with the decimal point excluded, where the last two digits are <br/>
        /// the fractions: the amount EUR 125.50 is coded as <c>012550</c>.
        /// </summary>
        public ulong Amount => this.response.Data.GetNumber(PacketDataFieldIdentifier.Amount);

        /// <summary>
        /// Returns the bank identification number. <br />
        /// Returns <c>null</c> if was not returned from the terminal.
        /// </summary>
        public ulong? BankIdentificationNumber => this.response.Data.GetNumberOrNull(PacketDataFieldIdentifier.BankIdentificationNumber);
    }
}
