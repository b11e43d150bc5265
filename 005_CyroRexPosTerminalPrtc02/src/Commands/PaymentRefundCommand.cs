/*
 * Refunds a card payment through a service request with the CardRefund subcommand. It adds the
 * amount and an optional variable symbol, and it reads the reply as a PaymentRefundResult.
 */
using CyroRex.PosTerminal.Prtc02.Models;
using CyroRex.PosTerminal.Prtc02.Models.Packets;

namespace CyroRex.PosTerminal.Prtc02.Commands
{
    internal sealed class PaymentRefundCommand : ServiceRequestCommandBase<PaymentRefundResult>
    {
        private readonly ulong amount;
        private readonly string variableSymbol;

        public PaymentRefundCommand(TaskId taskId, ulong amount, string variableSymbol) : base(Subcommand.CardRefund, taskId)
        {
            this.amount = amount;
            this.variableSymbol = variableSymbol;
        }

        public override void BindTo(Builders.RequestPacketBuilder builder)
        {
            base.BindTo(builder);

            // The amount goes out as unpadded decimal digits, and the variable symbol is added
            // only when it is not null.
            builder.SetParameter(PacketDataFieldIdentifier.Amount, amount.ToString())
                   .SetParameterIfNotNull(PacketDataFieldIdentifier.VariableSymbol, variableSymbol);
        }

        public override PaymentRefundResult ProcessResponse(ResponsePacket response) => new PaymentRefundResult(response);
    }
}
