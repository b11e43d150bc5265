/*
 * Builds a card payment request by passing the transaction type, amount, cashback amount, variable
 * symbol and protocol version to the request builder in that order. The terminal's reply is
 * wrapped in a CardPaymentResult.
 */
namespace CyroRex.PosTerminal.Dranonix
{
    /// <summary>
    /// Represents a command for card payment.
    /// </summary>
    internal sealed class CardPaymentCommand : ICommand<CardPaymentResult>
    {
        private readonly decimal amount;
        /// <summary>
        /// Nullable, but the constructor always assigns it, with 0 when the caller omits it.
        /// </summary>
        private readonly decimal? cashBackAmount;
        private readonly string variableSymbol;
        private const string ProtocolVersion = "v115";

        public CardPaymentCommand(decimal amount, decimal cashBackAmount = 0M, string variableSymbol = null)
        {
            this.amount = amount;
            this.cashBackAmount = cashBackAmount;
            this.variableSymbol = variableSymbol;
        }

        public void BindTo(RequestPacketBuilder builder)
        {
            // The call order sets the order in which the fields reach the builder, so reordering
            // these calls changes the request.
            builder
                .Add<TransactionType>(TransactionType.CardPayment)
                .Add(amount, "F", 18)
                .Add(cashBackAmount, "F", 18)
                .Add(variableSymbol, 20)
                .Add(ProtocolVersion);
        }

        public CardPaymentResult ProcessResponse(ResponsePacket packet)
        {
            return new CardPaymentResult(packet);
        }
    }
}
