/*
 * Builds a closure request holding only the transaction type and protocol version, and wraps the
 * terminal's reply in a ClosureResult.
 */
namespace CyroRex.PosTerminal.Dranonix
{
    internal sealed class ClosureCommand : ICommand<ClosureResult> 
    {
        private const string ProtocolVersion = "v115";

        public void BindTo(RequestPacketBuilder builder)
        {
            builder
                .Add<TransactionType>(TransactionType.Closure)
                .Add(ProtocolVersion);
        }

        public ClosureResult ProcessResponse(ResponsePacket packet)
        {
            return new ClosureResult(packet);
        }
    }
}
