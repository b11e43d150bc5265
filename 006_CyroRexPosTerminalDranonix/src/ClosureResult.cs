/*
 * Exposes the terminal's closure reply as read-only properties over a ResponsePacket, and subtotal
 * replies use the same type. Each property reads one field, named by a member of a private enum,
 * and converts it with the packet's string, integer, amount, boolean, date or time getters on
 * every access. Date and time fields pass explicit format patterns.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace CyroRex.PosTerminal.Dranonix
{
    /// <summary>
    /// Provides access to parameters of response packet of the closure operation.
    /// </summary>
    public sealed class ClosureResult
    {
        private readonly ResponsePacket packet;

        /// <summary>
        /// Designated constructor.
        /// </summary>
        /// <param name="packet">Response packet.</param>
        internal ClosureResult(ResponsePacket packet)
        {
            // Null is rejected so that the getters can use packet without checks.
            this.packet = packet ?? throw new ArgumentNullException(nameof(packet));
        }

        public string MerchantName => this.packet.GetString(ClosureResponseFieldIdentifier.MerchantName);

        public string AddressStreet => this.packet.GetString(ClosureResponseFieldIdentifier.AddressStreet);

        public string AddressCity => this.packet.GetString(ClosureResponseFieldIdentifier.AddressCity);

        public string AddressPostalCode => this.packet.GetString(ClosureResponseFieldIdentifier.AddressPostalCode);

        /// <summary>
        /// Eight-digit day, month and year pattern; the time of day comes from a separate field.
        /// </summary>
        public DateTime? DateOfTransaction => this.packet.GetDateTime(ClosureResponseFieldIdentifier.DateOfTransaction, "ddMMyyyy");

        /// <summary>
        /// Six digits: hours in 24-hour form, then minutes and seconds.
        /// </summary>
        public DateTime? TimeOfTransaction => this.packet.GetTime(ClosureResponseFieldIdentifier.TimeOfTransaction, "HHmmss");

        public string ReceiptNumber => this.packet.GetString(ClosureResponseFieldIdentifier.ReceiptNumber);

        public string TerminalId => this.packet.GetString(ClosureResponseFieldIdentifier.TerminalId);

        /// <summary>
        /// Reads the ResponseTerminal field, with "1" and "0" handed to GetBoolean as its two
        /// recognised values.
        /// </summary>
        public bool? IsSuccess => this.packet.GetBoolean(ClosureResponseFieldIdentifier.ResponseTerminal, "1", "0");

        public string ResponseMessage => this.packet.GetString(ClosureResponseFieldIdentifier.ResponseMessage);

        public int? NumberOfCashTurnovers => this.packet.GetInteger(ClosureResponseFieldIdentifier.NumberOfCashTurnovers);

        public decimal? AmountOfCashTurnovers => this.packet.GetAmount(ClosureResponseFieldIdentifier.AmountOfCashTurnovers);

        public int? NumberOfCashlessTurnovers => this.packet.GetInteger(ClosureResponseFieldIdentifier.NumberOfCashlessTurnovers);

        public decimal? AmountOfCashlessTurnovers => this.packet.GetAmount(ClosureResponseFieldIdentifier.AmountOfCashlessTurnovers);

        public string Currency => this.packet.GetString(ClosureResponseFieldIdentifier.Currency);

        /// <summary>
        /// Two fields feed one value, and the pattern is the DateOfTransaction pattern followed by
        /// the TimeOfTransaction pattern.
        /// </summary>
        public DateTime? DateOfPreviousClosure => this.packet.GetDateTime(ClosureResponseFieldIdentifier.DateOfPreviousTransaction, ClosureResponseFieldIdentifier.TimeOfPreviousTransaction, "ddMMyyyyHHmmss");

        /// <summary>
        /// ';' is passed as the separator that splits the field into separate strings.
        /// </summary>
        public IReadOnlyCollection<string> CounterOfNonPaymentApplications => this.packet.GetMultilineString(ClosureResponseFieldIdentifier.CounterOfNonPaymentApplications, ';');

        /// <summary>
        /// Values are sequential from 0, so ResponseTerminal is 8 and
        /// CounterOfNonPaymentApplications is 17. Reordering members changes the identifier that
        /// every later property passes.
        /// </summary>
        private enum ClosureResponseFieldIdentifier
        {
            MerchantName = 0,
            AddressStreet,
            AddressCity,
            AddressPostalCode,
            DateOfTransaction,
            TimeOfTransaction,
            ReceiptNumber,
            TerminalId,
            ResponseTerminal,
            ResponseMessage,
            NumberOfCashTurnovers,
            AmountOfCashTurnovers,
            NumberOfCashlessTurnovers,
            AmountOfCashlessTurnovers,
            Currency,
            DateOfPreviousTransaction,
            TimeOfPreviousTransaction,
            CounterOfNonPaymentApplications,
        }
    }
}
