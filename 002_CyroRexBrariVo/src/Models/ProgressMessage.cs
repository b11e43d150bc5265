/*
 * Base for terminal progress messages. Subclasses supply the print and display fields from their
 * own packet keys, while the transaction type and id are read here from fixed packet positions 0
 * and 2.
 */
namespace CyroRex.BrariVo.Models
{
    public abstract class ProgressMessage : CommandResult
    {
        public abstract PrintText PrintData { get; }

        public abstract PrintType? PrintType { get; }

        public abstract bool? PrintImmediately { get; }

        public abstract string DisplayMessage { get; }

        public abstract int TimeoutInSeconds { get; }

        internal ProgressMessage(ResponsePacket response)
            : base(response)
        {
        }

        public TransactionType TransactionType => Response.GetTransactionType(position: 0);

        public TransactionId TransactionId => Response.GetTransactionId(position: 2);
    }
}
