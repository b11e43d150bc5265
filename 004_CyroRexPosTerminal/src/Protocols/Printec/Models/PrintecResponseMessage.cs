/*
 * Typed accessors over a Printec reply. Each property reads one optional field of the underlying
 * Message and converts it. Result, CardHolderVerifiationMethod and TotalClosureAmount check for an
 * absent value themselves and give null instead of converting.
 */
using System;

namespace CyroRex.PosTerminal.Protocols.Printec.Models
{
    public class PrintecResponseMessage : PrintecMessage
    {
        public TransactionAuthorizationStatus? Result
        {
            get
            {
                // Unlike the FirstData reply, a missing transaction result gives null here rather
                // than an exception.
                var result = this.TransactionResult;

                return result.HasValue ?
                    (TransactionAuthorizationStatus?)result.Value :
                    null;
            }
        }

        public ulong? TerminalId => this.GetNumericOptionalParameter(OptionalFieldIdentifier.TerminalId);

        public string AuthorizationCode => this.GetOptionalParameter(OptionalFieldIdentifier.AuthorizationCode);

        public CardHolderVerifiationMethods? CardHolderVerifiationMethod
        {
            get
            {
                // Only the first character is cast to the enum. Null or empty text gives null.
                var value = this.GetOptionalParameter(OptionalFieldIdentifier.CardHolderVerifiationMethod);

                return String.IsNullOrEmpty(value) ?
                    null :
                    (CardHolderVerifiationMethods?)value[0];
            }
        }

        public string CardBrand => this.GetOptionalParameter(OptionalFieldIdentifier.BrandOfCard);

        public string ResponseCode => this.GetOptionalParameter(OptionalFieldIdentifier.ResponseCode);

        public string ResponseDescription => this.GetOptionalParameter(OptionalFieldIdentifier.TextResponse);

        public string LocalError => this.GetOptionalParameter(OptionalFieldIdentifier.LocalError);

        public string ApplicationId => this.GetOptionalParameter(OptionalFieldIdentifier.ApplicationId);

        public ClosureTotals? TotalClosureAmount
        {
            get
            {
                // Parse runs only on non-empty data, so an absent field gives null. Present data
                // of the wrong length, or with non-digits, still throws from ClosureTotals.Parse.
                var data = this.GetOptionalParameter(OptionalFieldIdentifier.TotalsAndSubtotals);

                return !String.IsNullOrEmpty(data) ?
                    (ClosureTotals?)ClosureTotals.Parse(data) :
                    null;
            }
        }

        public ulong? TransactionAmount => this.GetNumericOptionalParameter(OptionalFieldIdentifier.TransactionAmount);

        /// <summary>
        /// The pattern passed is yyyyMMddHHmmss: 14 digits with no separators.
        /// </summary>
        public DateTime? TransactionTimestamp => this.GetDateTimeOptionalParameter(OptionalFieldIdentifier.TransactionTimestamp, "yyyyMMddHHmmss");

        public string DedicatedFileName => this.GetOptionalParameter(OptionalFieldIdentifier.DedicatedFileName);

        public string ApplicationLabel => this.GetOptionalParameter(OptionalFieldIdentifier.ApplicationLabel);

        public string ReceiptText => this.GetOptionalParameter(OptionalFieldIdentifier.ReceiptText);
    }
}
