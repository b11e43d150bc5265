using CyroRex.PosTerminal.Prtc02.Models.Packets;
using System;

namespace CyroRex.PosTerminal.Prtc02.Models
{
    /// <summary>
    /// Represents a result of card non-cash payment cancellation operation.
    /// </summary>
    public sealed class PaymentCancellationResult : ResultBase
    {
        /// <summary>
        /// Holds the packet whose data fields back the cancellation specific properties below.
        /// </summary>
        private readonly ResponsePacket response;

        /// <summary>
        /// Initializes an instance of <see cref="PaymentCancellationResult"/>.
        /// </summary>
        /// <param name="response">Response packet.</param>
        internal PaymentCancellationResult(ResponsePacket response) : base(response)
        {
            // The base constructor has already thrown on null before this line runs.
            this.response = response ?? throw new ArgumentNullException(nameof(response));
        }

        /// <summary>
        /// Returns the receipt text for printing on the host side. <br/>
        /// Returns <c>null</c> if was not returned from the terminal.
        /// </summary>
        public FormattedText TextToPrint => FormattedText.FromMultilineStringOrNull(this.response.Data.GetStringOrNull(PacketDataFieldIdentifier.Print));

        /// <summary>
        /// Returns the ID of a transaction. <br/>
        /// Returns <c>null</c> if was not returned from the terminal.
        /// </summary>
        public string TransactionId => this.response.Data.GetStringOrNull(PacketDataFieldIdentifier.TransactionId);

        /// <summary>
        /// Returns a standardized code of the payment cancellation result. <br/>
        /// Returns <c>null</c> if was not returned from the terminal.
        /// </summary>
        public ResponseErrorCode? Code => this.response.Data.GetNumericEnumOrNull<ResponseErrorCode>(PacketDataFieldIdentifier.ResponseCode);

        /// <summary>
        /// Returns a stamp time of the approval by the host. <br/>
        /// Returns <c>null</c> if was not returned from the terminal.
        /// </summary>
        public DateTime? ApprovedAt => this.response.Data.GetDateTimeOptionalParameter(PacketDataFieldIdentifier.TimeStamp, "yyyyMMddHHmmss");

        /// <summary>
        /// Returns the variable symbol. <br/>
        /// Returns <c>null</c> if was not returned from the terminal.
        /// </summary>
        public string VariableSymbol => this.response.Data.GetStringOrNull(PacketDataFieldIdentifier.VariableSymbol);
    }
}
