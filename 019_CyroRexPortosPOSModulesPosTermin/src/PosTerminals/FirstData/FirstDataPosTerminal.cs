/*
 * Sends a sale to a FirstData terminal. The Money amount is converted with AsUInt64(2) before
 * SaleAsync is called, and any result other than Approved raises InvalidOperationException. The
 * base class supplies the linked 60-second cancellation and the activity display around
 * SendAmountToPay.
 */
namespace CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.FirstData
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using CyroRex.Math;
    using CyroRex.Portos.POS.Infrastructure.Services;
    using CyroRex.Portos.POS.Modules.PosTerminalModule.Models;
    using CyroRex.PosTerminal.Protocols.FirstData;
    using CyroRex.PosTerminal.Protocols.FirstData.Models;

    internal class FirstDataPosTerminal : PosTerminalBase, IPosTerminal
    {
        private readonly Terminal terminal;

        public FirstDataPosTerminal(Terminal terminal, IInteractionService interactionService)
            : base(interactionService)
        {
            this.terminal = terminal;
        }

        protected override async Task SendAmountToPay(Money amount, CancellationToken cancellationToken)
        {
            var amountAsLong = amount.Amount.AsUInt64(2);
            // The token passed through is the base class's linked one, so the 60-second limit or
            // the caller's cancellation reaches SaleAsync.
            var transactionResult = await this.terminal.SaleAsync(amountAsLong, cancellationToken);

            if (transactionResult.Result != TransactionAuthorizationStatus.Approved)
            {
                // LocalError and TextResponse are appended with no separator, then a space and the
                // status name in parentheses. With both texts empty, only that parenthesised
                // status remains.
                var errorMessage = string.Empty;

                if (!string.IsNullOrEmpty(transactionResult.LocalError))
                {
                    errorMessage += transactionResult.LocalError;
                }

                if (!string.IsNullOrEmpty(transactionResult.TextResponse))
                {
                    errorMessage += transactionResult.TextResponse;
                }

                errorMessage += $" ({transactionResult.Result})";

                throw new InvalidOperationException(errorMessage);
            }
        }
    }
}
