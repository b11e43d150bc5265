/*
 * Exposes the terminal's card payment reply as typed, read-only properties over a ResponsePacket.
 * Each property asks the packet for one field, named by a member of a private enum, and converts
 * it to a string, nullable bool, enum, date or list of strings. Nothing is cached, so every read
 * queries the packet again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace CyroRex.PosTerminal.Dranonix
{
    /// <summary>
    /// Represents the result of card payment operation.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1600:ElementsMustBeDocumented", Justification = "Reviewed. Suppression OK here.")]
    public sealed class CardPaymentResult
    {
        private readonly ResponsePacket packet;

        /// <summary>
        /// Designated constructor.
        /// </summary>
        /// <param name="packet">Response packet.</param>
        internal CardPaymentResult(ResponsePacket packet)
        {
            // Null is rejected here so that every property getter can use packet without its own
            // check.
            this.packet = packet ?? throw new ArgumentNullException(nameof(packet));
        }

        public string MerchantName => this.packet.GetString(PaymentResponseFieldIdentifier.MerchantName);

        public string AddressStreet => this.packet.GetString(PaymentResponseFieldIdentifier.AddressStreet);

        public string AddressCity => this.packet.GetString(PaymentResponseFieldIdentifier.AddressCity);

        public string AddressPostalCode => this.packet.GetString(PaymentResponseFieldIdentifier.AddressPostalCode);

        public string CardNumber => this.packet.GetString(PaymentResponseFieldIdentifier.CardNumber);

        public string AID => this.packet.GetString(PaymentResponseFieldIdentifier.AID);

        public string CardType => this.packet.GetString(PaymentResponseFieldIdentifier.CardType);

        public string ApplicationPrefName => this.packet.GetString(PaymentResponseFieldIdentifier.ApplicationPrefName);

        public string CardExpiration => this.packet.GetString(PaymentResponseFieldIdentifier.CardExpiration);

        public string TerminalId => this.packet.GetString(PaymentResponseFieldIdentifier.TerminalId);

        /// <summary>
        /// Nullable result; "1" and "0" are the two values handed to GetBoolean for this field.
        /// </summary>
        public bool? AcceptedByResponseTerminal => this.packet.GetBoolean(PaymentResponseFieldIdentifier.ResponseTerminal, "1", "0");

        /// <summary>
        /// GetEnum decodes the field into PinTransactionMode and returns null in the same nullable
        /// style as the other typed fields.
        /// </summary>
        public PinTransactionMode? PinTransaction => this.packet.GetEnum<PinTransactionMode>(PaymentResponseFieldIdentifier.PinTransaction);

        public string ResponseMessage => this.packet.GetString(PaymentResponseFieldIdentifier.ResponseMessage);

        public string AuthorizationCode => this.packet.GetString(PaymentResponseFieldIdentifier.AuthorizationCode);

        public string SequenceNumber => this.packet.GetString(PaymentResponseFieldIdentifier.SequenceNumber);

        public string Line1 => this.packet.GetString(PaymentResponseFieldIdentifier.Line1);

        public string Line2 => this.packet.GetString(PaymentResponseFieldIdentifier.Line2);

        public string Line3 => this.packet.GetString(PaymentResponseFieldIdentifier.Line3);

        public string VariableSymbol => this.packet.GetString(PaymentResponseFieldIdentifier.VariableSymbol);

        /// <summary>
        /// No pattern is given, so GetDateTime's default handling applies, unlike the explicit
        /// patterns in the closure and cancellation results.
        /// </summary>
        public DateTime? TransactionDateTime => this.packet.GetDateTime(PaymentResponseFieldIdentifier.TransactionDateTime);

        /// <summary>
        /// ';' is passed as the separator that splits this single field into separate strings.
        /// </summary>
        public IReadOnlyCollection<string> DynamicCurrencyConversionDetail => this.packet.GetMultilineString(PaymentResponseFieldIdentifier.DccDetail, ';');

        /// <summary>
        /// Member values are implicit and run from 0 in declaration order, so VariableSymbol is 18
        /// and DccDetail is 20. Inserting or reordering a member changes the identifier that every
        /// later property passes to the packet.
        /// </summary>
        private enum PaymentResponseFieldIdentifier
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
            VariableSymbol,
            TransactionDateTime,
            DccDetail,
        }
    }
}
