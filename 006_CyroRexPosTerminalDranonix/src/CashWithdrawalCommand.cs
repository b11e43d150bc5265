/*
 * Builds a cash withdrawal request holding only the transaction type, amount and a protocol
 * version, which is v114r01 here rather than the v115 the other commands send. The reply is
 * wrapped in a CashWithdrawalResult.
 */
namespace CyroRex.PosTerminal.Dranonix
{
    /// <summary>
    /// Represents a command for cash withdrawal.
    /// </summary>
    internal sealed class CashWithdrawalCommand : ICommand<CashWithdrawalResult>
    {
        private readonly decimal amount;
        private const string ProtocolVersion = "v114r01";
        public CashWithdrawalCommand(decimal amount)
        {
            this.amount = amount;
        }

        public void BindTo(RequestPacketBuilder builder)
        {
            // The amount goes with format "F" and 18, as in the other commands that carry an
            // amount.
            builder
                .Add<TransactionType>(TransactionType.CashWithdrawal)
                .Add(amount, "F", 18)
                .Add(ProtocolVersion);
        }

        public CashWithdrawalResult ProcessResponse(ResponsePacket packet)
        {
            return new CashWithdrawalResult(packet);
        }
    }
}
