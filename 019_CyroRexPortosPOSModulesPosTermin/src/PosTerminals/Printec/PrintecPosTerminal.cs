/*
 * Sends a sale to a Printec terminal. The Money amount is converted with AsUInt64(2) before
 * SaleAsync, and any result other than Approved raises InvalidOperationException. The base class
 * wraps the call with its 60-second linked cancellation and activity display.
 */
namespace CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.Printec
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using CyroRex.Math;
    using CyroRex.Portos.POS.Infrastructure.Services;
    using CyroRex.Portos.POS.Modules.PosTerminalModule.Models;
    using CyroRex.PosTerminal.Protocols.Printec;
    using CyroRex.PosTerminal.Protocols.Printec.Models;

    internal class PrintecPosTerminal : PosTerminalBase, IPosTerminal
    {
        private readonly Terminal terminal;

        public PrintecPosTerminal(Terminal terminal, IInteractionService interactionService)
            : base(interactionService)
        {
            this.terminal = terminal;
        }

        protected override async Task SendAmountToPay(Money amount, CancellationToken cancellationToken)
        {
            var amountAsLong = amount.Amount.AsUInt64(2);
            // The linked token from the base class carries both the caller's cancellation and the
            // 60-second limit into SaleAsync.
            var transactionResult = await this.terminal.SaleAsync(amountAsLong, cancellationToken);

            if (transactionResult.Result != TransactionAuthorizationStatus.Approved)
            {
                // LocalError and ResponseDescription are appended with no separator, then a space
                // and the status name in parentheses. With both empty, only the parenthesised
                // status remains.
                var errorMessage = string.Empty;

                if (!string.IsNullOrEmpty(transactionResult.LocalError))
                {
                    errorMessage += transactionResult.LocalError;
                }

                if (!string.IsNullOrEmpty(transactionResult.ResponseDescription))
                {
                    errorMessage += transactionResult.ResponseDescription;
                }

                errorMessage += $" ({transactionResult.Result})";

                throw new InvalidOperationException(errorMessage);
            }
        }
    }
}
