/*
 * Sends a sale to a Dranonix ECR2 terminal through ECR2PaymentTerminal. Any result the terminal
 * did not accept becomes an InvalidOperationException whose message joins the terminal's response
 * texts. The base class adds the timeout and activity display around this call.
 */
namespace CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.DranonixEcr2
{
    using System;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using CyroRex.Math;
    using CyroRex.Portos.POS.Infrastructure.Services;
    using CyroRex.Portos.POS.Modules.PosTerminalModule.Models;
    using CyroRex.PosTerminal.Dranonix;

    internal sealed class DranonixEcr2PosTerminal : PosTerminalBase, IPosTerminal
    {
        private readonly ECR2PaymentTerminal terminal;

        public DranonixEcr2PosTerminal(ECR2PaymentTerminal terminal, IInteractionService interactionService)
            : base(interactionService)
        {
            this.terminal = terminal ?? throw new ArgumentNullException(nameof(terminal));
        }

        protected override async Task SendAmountToPay(Money amount, CancellationToken cancellationToken)
        {
            // Unlike the FirstData and Printec terminals, the decimal amount is passed without
            // conversion to an integer.
            var paymentResult = await this.terminal.CardPaymentAsync(amount.Amount, cancellationToken, decimal.Zero, null).ConfigureAwait(false);

            // Comparing with true treats both false and null as a rejection.
            if (paymentResult.AcceptedByResponseTerminal != true)
            {
                var errorMessagesSet = new[]
                {
                    paymentResult.ResponseMessage,
                    paymentResult.Line1,
                    paymentResult.Line2,
                    paymentResult.Line3,
                };

                // Null and blank texts are dropped and the rest trimmed, so a result with only
                // ResponseMessage and Line2 set gives those two texts on separate lines.
                var errorMessages = errorMessagesSet
                    .Select(i => i?.Trim())
                    .Where(i => !string.IsNullOrWhiteSpace(i));

                throw new InvalidOperationException(string.Join(Environment.NewLine, errorMessages));
            }
        }
    }
}
