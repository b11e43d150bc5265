/*
 * Builds a subtotals request with only the transaction type and protocol version. The reply shares
 * the closure layout, so it is wrapped in a ClosureResult.
 */
namespace CyroRex.PosTerminal.Dranonix
{
    internal sealed class SubTotalsCommand : ICommand<ClosureResult>
    {
        private const string ProtocolVersion = "v115";

        public void BindTo(RequestPacketBuilder builder)
        {
            builder
                .Add<TransactionType>(TransactionType.SubTotals)
                .Add(ProtocolVersion);
        }

        public ClosureResult ProcessResponse(ResponsePacket packet)
        {
            return new ClosureResult(packet);
        }
    }
}
