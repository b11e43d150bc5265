/*
 * Gives Prtc02 requests and responses typed access to their optional fields. Each property reads
 * and writes one optional parameter of the base Message through its Get/Set helpers, keyed by a
 * Prtc02OptionalFieldIdentifier, so this class holds no state of its own. The string properties
 * pass values through as they are. Timeout goes through the numeric helpers and is exposed as a
 * nullable number. SerialCommandConverter walks OptionalParameters when it builds an outgoing
 * frame and fills it when it parses a reply.
 */
namespace CyroRex.PosTerminal.Protocols.Prtc02.Models
{
    /// <summary>
    /// Abstract, so only derived request and response types are instantiated, and it declares no
    /// fields beyond what Message provides.
    /// </summary>
    public abstract class Prtc02Message : CyroRex.PosTerminal.Models.Message
    {
        /// <summary>
        /// Prtc02Terminal.FinishSessionAsync assigns null to this property explicitly, so the
        /// setter must accept null.
        /// </summary>
        public string ComposedField
        {
            get
            {
                return GetOptionalParameter(Prtc02OptionalFieldIdentifier.ComposedField);
            }
            set
            {
                SetOptionalParameter(Prtc02OptionalFieldIdentifier.ComposedField, value);
            }
        }

        public string Values
        {
            get
            {
                return GetOptionalParameter(Prtc02OptionalFieldIdentifier.Values);
            }
            set
            {
                SetOptionalParameter(Prtc02OptionalFieldIdentifier.Values, value);
            }
        }

        public string TransactionId
        {
            get
            {
                return GetOptionalParameter(Prtc02OptionalFieldIdentifier.TransactionId);
            }
            set
            {
                SetOptionalParameter(Prtc02OptionalFieldIdentifier.TransactionId, value);
            }
        }

        public string TaskId
        {
            get
            {
                return GetOptionalParameter(Prtc02OptionalFieldIdentifier.TaskId);
            }
            set
            {
                SetOptionalParameter(Prtc02OptionalFieldIdentifier.TaskId, value);
            }
        }

        public string VariableSymbol
        {
            get
            {
                return GetOptionalParameter(Prtc02OptionalFieldIdentifier.VariableSymbol);
            }
            set
            {
                SetOptionalParameter(Prtc02OptionalFieldIdentifier.VariableSymbol, value);
            }
        }

        public string LoyaltyAccount
        {
            get
            {
                return GetOptionalParameter(Prtc02OptionalFieldIdentifier.LoyaltyAccount);
            }
            set
            {
                SetOptionalParameter(Prtc02OptionalFieldIdentifier.LoyaltyAccount, value);
            }
        }

        public string CustomerId
        {
            get
            {
                return GetOptionalParameter(Prtc02OptionalFieldIdentifier.CustomerId);
            }
            set
            {
                SetOptionalParameter(Prtc02OptionalFieldIdentifier.CustomerId, value);
            }
        }

        /// <summary>
        /// (IN SEC)
        /// Specifies the max interval between two scan actions and max time to accomplish
        /// the entire transaction.
        /// </summary>
        public ulong? Timeout
        {
            get
            {
                // Read through the numeric helper, so callers get a ulong? instead of the raw text
                // stored for the field.
                return GetNumericOptionalParameter(Prtc02OptionalFieldIdentifier.Timeout);
            }
            set
            {
                // "D3" is the standard .NET format for at least three digits, so a value of 45
                // would be written as "045".
                SetNumericOptionalParameter(Prtc02OptionalFieldIdentifier.Timeout, value, "D3");
            }
        }
    }
}
