/*
 * Exposes the terminal's reply to a last-operation cancellation as read-only properties over a
 * ResponsePacket. Besides the merchant and receipt fields, it reports the original transaction's
 * date, terminal, sequence number and amount. Each property queries and converts its field on
 * every access, with field identifiers taken from a private enum.
 */
using System;
using System.Text;

namespace CyroRex.PosTerminal.Dranonix
{
    public sealed class LastOperationCancellationResult
    {
        private readonly ResponsePacket packet;

        internal LastOperationCancellationResult(ResponsePacket packet)
        {
            // Null is rejected so that the getters can use packet directly.
            this.packet = packet ?? throw new ArgumentNullException(nameof(packet));
        }

        public string MerchantName => this.packet.GetString(LastOperationCancellationResponseFieldIdentifier.MerchantName);

        public string AddressStreet => this.packet.GetString(LastOperationCancellationResponseFieldIdentifier.AddressStreet);

        public string AddressCity => this.packet.GetString(LastOperationCancellationResponseFieldIdentifier.AddressCity);

        public string AddressPostalCode => this.packet.GetString(LastOperationCancellationResponseFieldIdentifier.AddressPostalCode);

        public string TerminalId => this.packet.GetString(LastOperationCancellationResponseFieldIdentifier.TerminalId);

        /// <summary>
        /// Slash-separated day, month and year pattern, unlike the undelimited pattern in
        /// ClosureResult.
        /// </summary>
        public DateTime? DateOfOrigTransaction => this.packet.GetDateTime(LastOperationCancellationResponseFieldIdentifier.DateOfOrigTransaction, "dd/MM/yyyy");

        public string OrigTerminalId => this.packet.GetString(LastOperationCancellationResponseFieldIdentifier.OrigTerminalId);

        public string OrigSequenceNumber => this.packet.GetString(LastOperationCancellationResponseFieldIdentifier.OrigSequenceNumber);

        /// <summary>
        /// Parsed by GetAmount into a nullable decimal.
        /// </summary>
        public decimal? OrigTransAmount => this.packet.GetAmount(LastOperationCancellationResponseFieldIdentifier.OrigTransAmount);

        /// <summary>
        /// A nullable integer, not the boolean used for this field in the card payment and closure
        /// results.
        /// </summary>
        public int? ResponseTerminal => this.packet.GetInteger(LastOperationCancellationResponseFieldIdentifier.ResponseTerminal);

        public string ResponseMessage => this.packet.GetString(LastOperationCancellationResponseFieldIdentifier.ResponseMessage);

        public string AuthorizationCode => this.packet.GetString(LastOperationCancellationResponseFieldIdentifier.AuthorizationCode);

        public string SequenceNumber => this.packet.GetString(LastOperationCancellationResponseFieldIdentifier.SequenceNumber);

        public string Line1 => this.packet.GetString(LastOperationCancellationResponseFieldIdentifier.Line1);

        public string Line2 => this.packet.GetString(LastOperationCancellationResponseFieldIdentifier.Line2);

        public string Line3 => this.packet.GetString(LastOperationCancellationResponseFieldIdentifier.Line3);

        /// <summary>
        /// No pattern is given, so GetDateTime's default handling applies.
        /// </summary>
        public DateTime? TransactionDateTime => this.packet.GetDateTime(LastOperationCancellationResponseFieldIdentifier.TransactionDateTime);

        /// <summary>
        /// Values are sequential from 0, so OrigTransAmount is 8, ResponseTerminal is 9 and
        /// TransactionDateTime is 16. Inserting a member shifts every later value.
        /// </summary>
        private enum LastOperationCancellationResponseFieldIdentifier
        {
            MerchantName = 0,
            AddressStreet,
            AddressCity,
            AddressPostalCode,
            TerminalId,
            DateOfOrigTransaction,
            OrigTerminalId,
            OrigSequenceNumber,
            OrigTransAmount,
            ResponseTerminal,
            ResponseMessage,
            AuthorizationCode,
            SequenceNumber,
            Line1,
            Line2,
            Line3,
            TransactionDateTime,
        }
    }
}
