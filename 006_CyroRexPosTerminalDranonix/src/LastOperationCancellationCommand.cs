/*
 * Builds a request to cancel the last operation by sending the transaction type, amount and
 * protocol version in that order. The reply is wrapped in a LastOperationCancellationResult.
 */
namespace CyroRex.PosTerminal.Dranonix
{
    internal sealed class LastOperationCancellationCommand : ICommand<LastOperationCancellationResult>
    {
        private const string ProtocolVersion = "v115";

        private readonly decimal amount;

        public LastOperationCancellationCommand(decimal amount)
        {
            this.amount = amount;
        }

        public void BindTo(RequestPacketBuilder builder)
        {
            // The amount goes with "F" and 18, like the payment and withdrawal amounts.
            builder
                .Add<TransactionType>(TransactionType.LastOperationCancellation)
                .Add(amount, "F", 18)
                .Add(ProtocolVersion);
        }

        public LastOperationCancellationResult ProcessResponse(ResponsePacket packet)
        {
            return new LastOperationCancellationResult(packet);
        }
    }
}
