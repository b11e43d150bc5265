/*
 * Shared base for FirstData requests and replies. Each property reads or writes one optional field
 * of the underlying Message, keyed by OptionalFieldIdentifier. A value set here is kept only as
 * that field and is read back from it. TransactionId goes through the numeric helpers, and the
 * other three properties are plain strings.
 */
using CyroRex.PosTerminal.Models;

namespace CyroRex.PosTerminal.Protocols.FirstData.Models
{
    public abstract class FirstDataMessage : Message
    {
        /// <summary>
        /// Numeric identifier of transaction received from payment terminal.
        /// </summary>
        public ulong? TransactionId
        {
            get => this.GetNumericOptionalParameter(OptionalFieldIdentifier.TransactionIdentifier);
            // The setter passes the D3 format. In .NET that format renders 7 as 007, so the
            // identifier has at least three digits with leading zeros.
            set => this.SetNumericOptionalParameter(OptionalFieldIdentifier.TransactionIdentifier, value, "D3");
        }

        public string CardNumber
        {
            get => this.GetOptionalParameter(OptionalFieldIdentifier.CardNumber);
            set => this.SetOptionalParameter(OptionalFieldIdentifier.CardNumber, value);
        }

        public string Referenz
        {
            get => this.GetOptionalParameter(OptionalFieldIdentifier.Referenz);
            set => this.SetOptionalParameter(OptionalFieldIdentifier.Referenz, value);
        }

        public string ProtocolVersion
        {
            get => this.GetOptionalParameter(OptionalFieldIdentifier.ProtocolVersion);
            set => this.SetOptionalParameter(OptionalFieldIdentifier.ProtocolVersion, value);
        }
    }
}
