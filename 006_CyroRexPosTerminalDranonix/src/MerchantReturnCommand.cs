/*
 * Builds a card merchant return request by sending the transaction type, amount, variable symbol,
 * protocol version and a dynamic currency conversion flag, in that order. The reply has the card
 * payment layout, so it is wrapped in a CardPaymentResult.
 */
namespace CyroRex.PosTerminal.Dranonix
{
    internal sealed class MerchantReturnCommand : ICommand<CardPaymentResult>
    {
        private const string ProtocolVersion = "v115";
        private readonly decimal amount;
        private readonly string variableSymbol;
        private readonly bool dynamicCurrencyConversion;

        public MerchantReturnCommand(decimal amount, string variableSymbol = null, bool dynamicCurrencyConversion = false)
        {
            this.amount = amount;
            this.variableSymbol = variableSymbol;
            this.dynamicCurrencyConversion = dynamicCurrencyConversion;
        }

        public void BindTo(RequestPacketBuilder builder)
        {
            builder
                .Add<TransactionType>(TransactionType.CardMerchantReturn)
                .Add(amount, "F", 18)
                .Add(variableSymbol, 20)
                .Add(ProtocolVersion)
                .Add(dynamicCurrencyConversion, "1", "0");
        }

        public CardPaymentResult ProcessResponse(ResponsePacket packet)
        {
            return new CardPaymentResult(packet);
        }
    }
}
