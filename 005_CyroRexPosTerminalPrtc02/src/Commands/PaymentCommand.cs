/*
 * Starts a card payment through a service request with the CardPayment subcommand. It adds the
 * amount and, when given, the meal amount, the cashback amount and the variable symbol, and it
 * reads the reply as a CardPaymentResult.
 */
using CyroRex.PosTerminal.Prtc02.Models;
using CyroRex.PosTerminal.Prtc02.Models.Packets;

namespace CyroRex.PosTerminal.Prtc02.Commands
{
    internal sealed class PaymentCommand : ServiceRequestCommandBase<CardPaymentResult>
    {
        private readonly ulong amount;
        private readonly ulong? mealAmount;
        private readonly ulong? cashbackAmount;
        private readonly string variableSymbol;

        public PaymentCommand(TaskId taskId, ulong amount, ulong? mealAmount, ulong? cashbackAmount, string variableSymbol) : base(Subcommand.CardPayment, taskId)
        {
            this.amount = amount;
            this.mealAmount = mealAmount;
            this.cashbackAmount = cashbackAmount;
            this.variableSymbol = variableSymbol;
        }

        public override void BindTo(Builders.RequestPacketBuilder builder)
        {
            base.BindTo(builder);

            // The meal and cashback amounts use identifiers cast straight from the characters 'M'
            // and 'c'. Each optional value is skipped when it is null, so a payment of 500 alone
            // adds only the amount field "500" to the base fields.
            builder.SetParameter(PacketDataFieldIdentifier.Amount, amount.ToString())
                   .SetParameterIfNotNull((PacketDataFieldIdentifier)'M', mealAmount?.ToString())
                   .SetParameterIfNotNull((PacketDataFieldIdentifier)'c', cashbackAmount?.ToString())
                   .SetParameterIfNotNull(PacketDataFieldIdentifier.VariableSymbol, variableSymbol?.ToString());
        }

        public override CardPaymentResult ProcessResponse(ResponsePacket response) => new CardPaymentResult(response);
    }
}
