using CyroRex.PosTerminal.Prtc02.Models.Packets;
using System;
using System.Text;

namespace CyroRex.PosTerminal.Prtc02.Models
{
    /// <summary>
    /// Represents a result of card non-cash payment refund operation.
    /// </summary>
    public sealed class PaymentRefundResult : ResultBase
    {
        /// <summary>
        /// Holds the packet used by the refund properties; unlike the payment result, several of
        /// them here read required fields and throw when absent.
        /// </summary>
        private readonly ResponsePacket response;

        /// <summary>
        /// Initializes an instance of <see cref="PaymentRefundResult"/>.
        /// </summary>
        /// <param name="response">Response packet.</param>
        internal PaymentRefundResult(ResponsePacket response) : base(response)
        {
            // The base constructor has already thrown on null before this line runs.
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
        /// Returns the response code received from the processing center. <br/>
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
        /// Returns the ID of a transaction.
        /// </summary>
        public string TransactionId => this.response.Data.GetString(PacketDataFieldIdentifier.TransactionId);

        /// <summary>
        /// Returns the card type. <br/>
        /// Returns <c>null</c> if was not returned from the terminal.
        /// </summary>
        public CardType? CardType => this.response.Data.GetCharEnumOrNull<CardType>(PacketDataFieldIdentifier.CardType);

        /// <summary>
        /// Returns the card interface used for payment.
        /// </summary>
        public CardInterface CardInterface => this.response.Data.GetNumericEnum<CardInterface>(PacketDataFieldIdentifier.CardInterface);

        /// <summary>
        /// Returns the bank identification number.
        /// </summary>
        public ulong BankIdentificationNumber => this.response.Data.GetNumber(PacketDataFieldIdentifier.BankIdentificationNumber);
    }
}
