/*
 * Base for Printec requests and replies. It maps each property onto one optional field of the
 * underlying Message, keyed by OptionalFieldIdentifier. TransactionId uses the numeric helpers
 * with the D3 format, so 7 is given as 007. Card number, protocol version, variable symbol and
 * card hash are stored and read back as plain strings.
 */
using CyroRex.PosTerminal.Models;

namespace CyroRex.PosTerminal.Protocols.Printec.Models
{
    public abstract class PrintecMessage : Message
    {
        // Numeric identifier of transaction received from payment terminal.
        public ulong? TransactionId
        {
            get => this.GetNumericOptionalParameter(OptionalFieldIdentifier.TransactionId);
            set => this.SetNumericOptionalParameter(OptionalFieldIdentifier.TransactionId, value, "D3");
        }

        public string CardNumber
        {
            get => this.GetOptionalParameter(OptionalFieldIdentifier.CardNumber);
            set => this.SetOptionalParameter(OptionalFieldIdentifier.CardNumber, value);
        }

        public string ProtocolVersion
        {
            get => this.GetOptionalParameter(OptionalFieldIdentifier.ProtocolVersion);
            set => this.SetOptionalParameter(OptionalFieldIdentifier.ProtocolVersion, value);
        }

        public string VariableSymbol
        {
            get => this.GetOptionalParameter(OptionalFieldIdentifier.VariableSymbol);
            set => this.SetOptionalParameter(OptionalFieldIdentifier.VariableSymbol, value);
        }
        public string CardHash
        {
            get => this.GetOptionalParameter(OptionalFieldIdentifier.CardHash);
            set => this.SetOptionalParameter(OptionalFieldIdentifier.CardHash, value);
        }
    }
}
