/*
 * Cancels a card payment through a service request with the CardCancellation subcommand. To the
 * base fields it adds the amount, the transaction ID and an optional variable symbol, and the
 * reply becomes a PaymentCancellationResult.
 */
using CyroRex.PosTerminal.Prtc02.Builders;
using CyroRex.PosTerminal.Prtc02.Models;
using CyroRex.PosTerminal.Prtc02.Models.Packets;

namespace CyroRex.PosTerminal.Prtc02.Commands
{
    internal sealed class PaymentCancellationCommand : ServiceRequestCommandBase<PaymentCancellationResult>
    {
        private readonly ulong amount;
        private readonly string transactionId;
        private readonly string variableSymbol;

        public PaymentCancellationCommand(TaskId taskId, ulong amount, string transactionId, string variableSymbol) : base(Subcommand.CardCancellation, taskId)
        {
            this.amount = amount;
            this.transactionId = transactionId;
            this.variableSymbol = variableSymbol;
        }

        public override void BindTo(RequestPacketBuilder builder)
        {
            // The base call runs first, so the command, subcommand and task ID are set before the
            // cancellation fields are added.
            base.BindTo(builder);

            // The amount is written with ulong.ToString, with no padding, so 12550 goes out as
            // "12550". The variable symbol field is added only when it is not null.
            builder.SetParameter(PacketDataFieldIdentifier.Amount, amount.ToString())
                   .SetParameter(PacketDataFieldIdentifier.TransactionId, transactionId)
                   .SetParameterIfNotNull(PacketDataFieldIdentifier.VariableSymbol, variableSymbol);
        }

        public override PaymentCancellationResult ProcessResponse(ResponsePacket response) => new PaymentCancellationResult(response);
    }
}
