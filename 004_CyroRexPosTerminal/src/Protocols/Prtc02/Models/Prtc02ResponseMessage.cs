/*
 * Typed, read-only view of a PRTC02 reply. Each property fetches one optional field of the
 * underlying Message by Prtc02OptionalFieldIdentifier and converts it. Numeric codes become
 * nullable enums by casting, and single-letter codes become enums from their first character.
 * Y-flag fields become nullable bools, and the rest stay strings.
 */
using System;

namespace CyroRex.PosTerminal.Protocols.Prtc02.Models
{
    public class Prtc02ResponseMessage : Prtc02Message
    {
        /// <summary>
        /// The nullable cast keeps an absent field as null. A present number maps to the
        /// ResponseErrorCode with that value, even if no member is named for it.
        /// </summary>
        public ResponseErrorCode? ResponseCode => (ResponseErrorCode?)this.GetNumericOptionalParameter(Prtc02OptionalFieldIdentifier.ResponseCode);

        public string ResponseMessage => this.GetOptionalParameter(Prtc02OptionalFieldIdentifier.ResponseMessage);

        /// <summary>
        /// The pattern is yyyyMMddHHmmss: 14 digits with no separators.
        /// </summary>
        public DateTime? TimeStamp => this.GetDateTimeOptionalParameter(Prtc02OptionalFieldIdentifier.TimeStamp, "yyyyMMddHHmmss");

        public ulong? LoyaltyAccountBalance => this.GetNumericOptionalParameter(Prtc02OptionalFieldIdentifier.LoyaltyAccountBalance);

        public string Print => this.GetOptionalParameter(Prtc02OptionalFieldIdentifier.Print);

        public string Display => this.GetOptionalParameter(Prtc02OptionalFieldIdentifier.Display);

        public string CardBrand => this.GetOptionalParameter(Prtc02OptionalFieldIdentifier.CardBrand);

        public bool? Signature => this.GetBooleanOptionalParameter(Prtc02OptionalFieldIdentifier.Signature, "Y");

        public bool? PinEntered => this.GetBooleanOptionalParameter(Prtc02OptionalFieldIdentifier.PinEntered, "Y");

        /// <summary>
        /// ?[0] gives null when the field is absent. Otherwise only the first character becomes the
        /// PrintType value, so any further characters are ignored; CardType and InputDevice work
        /// the same way.
        /// </summary>
        public PrintType? PrintType => (PrintType?)this.GetOptionalParameter(Prtc02OptionalFieldIdentifier.PrintType)?[0];

        public bool? ForcePrint => this.GetBooleanOptionalParameter(Prtc02OptionalFieldIdentifier.ForcePrint, "Y");

        public string Details => this.GetOptionalParameter(Prtc02OptionalFieldIdentifier.Details);

        /// <summary>
        /// Like ResponseCode, the overall result and the card interface are numeric fields cast to
        /// nullable enums.
        /// </summary>
        public TransactionResult? OverallResult => (TransactionResult?)this.GetNumericOptionalParameter(Prtc02OptionalFieldIdentifier.OverallResult);

        public CardType? CardType => (CardType?)this.GetOptionalParameter(Prtc02OptionalFieldIdentifier.CardType)?[0];

        public CardInterface? CardInterface => (CardInterface?)this.GetNumericOptionalParameter(Prtc02OptionalFieldIdentifier.CardInterface);

        /// <summary>
        /// Terminal and host totals stay raw strings, and nothing here parses them.
        /// </summary>
        public string TerminalTotals => this.GetOptionalParameter(Prtc02OptionalFieldIdentifier.TerminalTotals);

        public string HostTotals => this.GetOptionalParameter(Prtc02OptionalFieldIdentifier.HostTotals);

        public InputDevice? InputDevice => (InputDevice?)this.GetOptionalParameter(Prtc02OptionalFieldIdentifier.InputDevice)?[0];

        public string ChequeIssuer => this.GetOptionalParameter(Prtc02OptionalFieldIdentifier.ChequeIssuer);

        public string OriginalTaskId => this.GetOptionalParameter(Prtc02OptionalFieldIdentifier.OriginalTaskId);

        public string BankIdentificationNumber => this.GetOptionalParameter(Prtc02OptionalFieldIdentifier.BankIdentificationNumber);
    }
}
