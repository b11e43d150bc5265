/*
 * Exposes the terminal's cash withdrawal reply as read-only properties, each fetching and
 * converting one ResponsePacket field on every access. Fields are identified by a private enum
 * whose member positions set their values. Unlike CardPaymentResult, card expiration, response
 * terminal and PIN mode come back as raw nullable integers rather than a string, bool or enum.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace CyroRex.PosTerminal.Dranonix
{
    /// <summary>
    /// Represents the result of cash withdrawal operation.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1600:ElementsMustBeDocumented", Justification = "Reviewed. Suppression OK here.")]
    public sealed class CashWithdrawalResult
    {
        private readonly ResponsePacket packet;

        /// <summary>
        /// Designated constructor.
        /// </summary>
        /// <param name="packet">Response packet.</param>
        internal CashWithdrawalResult(ResponsePacket packet)
        {
            // Null is rejected here so that every getter can use packet directly.
            this.packet = packet ?? throw new ArgumentNullException(nameof(packet));
        }

        public string MerchantName => this.packet.GetString(CashWithdrawalResponseFieldIdentifier.MerchantName);

        public string AddressStreet => this.packet.GetString(CashWithdrawalResponseFieldIdentifier.AddressStreet);

        public string AddressCity => this.packet.GetString(CashWithdrawalResponseFieldIdentifier.AddressCity);

        public string AddressPostalCode => this.packet.GetString(CashWithdrawalResponseFieldIdentifier.AddressPostalCode);

        public string CardNumber => this.packet.GetString(CashWithdrawalResponseFieldIdentifier.CardNumber);

        public string AID => this.packet.GetString(CashWithdrawalResponseFieldIdentifier.AID);

        public string CardType => this.packet.GetString(CashWithdrawalResponseFieldIdentifier.CardType);

        public string ApplicationPrefName => this.packet.GetString(CashWithdrawalResponseFieldIdentifier.ApplicationPrefName);

        /// <summary>
        /// Parsed as an integer, whereas CardPaymentResult returns the same field as a string.
        /// </summary>
        public int? CardExpiration => this.packet.GetInteger(CashWithdrawalResponseFieldIdentifier.CardExpiration);

        public string TerminalId => this.packet.GetString(CashWithdrawalResponseFieldIdentifier.TerminalId);

        /// <summary>
        /// Returned as a nullable integer, not mapped to a bool as in CardPaymentResult.
        /// </summary>
        public int? ResponseTerminal => this.packet.GetInteger(CashWithdrawalResponseFieldIdentifier.ResponseTerminal);

        public int? PinTransaction => this.packet.GetInteger(CashWithdrawalResponseFieldIdentifier.PinTransaction);

        public string ResponseMessage => this.packet.GetString(CashWithdrawalResponseFieldIdentifier.ResponseMessage);

        public string AuthorizationCode => this.packet.GetString(CashWithdrawalResponseFieldIdentifier.AuthorizationCode);

        public string SequenceNumber => this.packet.GetString(CashWithdrawalResponseFieldIdentifier.SequenceNumber);

        public string Line1 => this.packet.GetString(CashWithdrawalResponseFieldIdentifier.Line1);

        public string Line2 => this.packet.GetString(CashWithdrawalResponseFieldIdentifier.Line2);

        public string Line3 => this.packet.GetString(CashWithdrawalResponseFieldIdentifier.Line3);

        /// <summary>
        /// No pattern is given, so GetDateTime's default handling applies.
        /// </summary>
        public DateTime? TransactionDateTime => this.packet.GetDateTime(CashWithdrawalResponseFieldIdentifier.TransactionDateTime);

        /// <summary>
        /// Values run from 0 in declaration order, so Line3 is 17 and TransactionDateTime is 19.
        /// </summary>
        private enum CashWithdrawalResponseFieldIdentifier
        {
            MerchantName = 0,
            AddressStreet,
            AddressCity,
            AddressPostalCode,
            CardNumber,
            AID,
            CardType,
            ApplicationPrefName,
            CardExpiration,
            TerminalId,
            ResponseTerminal,
            PinTransaction,
            ResponseMessage,
            AuthorizationCode,
            SequenceNumber,
            Line1,
            Line2,
            Line3,
            /// <summary>
            /// Obsolete only produces a warning where the member is used. The member has to stay to
            /// hold position 18, because removing it would change TransactionDateTime from 19 to
            /// 18.
            /// </summary>
            [Obsolete("This field is not present in specification.")]
            UnknownField1,
            TransactionDateTime,
        }
    }
}
