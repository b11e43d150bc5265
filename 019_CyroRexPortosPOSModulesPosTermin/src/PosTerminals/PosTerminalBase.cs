/*
 * Shared template for payment terminals. SendAmountToPayAsync checks the closing context, limits
 * the exchange to 60 seconds combined with the caller's token, shows an activity through the
 * interaction service and calls the subclass's SendAmountToPay. Refund and storno are reported as
 * off unless a subclass overrides them. PosTerminalService checks these before negative payments
 * and rollbacks.
 */
namespace CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using CyroRex.Math;
    using CyroRex.Portos.POS.Infrastructure.Events;
    using CyroRex.Portos.POS.Infrastructure.Services;
    using CyroRex.Portos.POS.Modules.PosTerminalModule.Models;

    internal abstract class PosTerminalBase : IPosTerminal
    {
        private readonly IInteractionService interactionService;

        public PosTerminalBase(IInteractionService interactionService)
        {
            this.interactionService = interactionService ?? throw new ArgumentNullException(nameof(interactionService));
        }

        public virtual bool IsRefundEnabled => false;

        public virtual bool IsStornoEnabled => false;

        public virtual async Task SendAmountToPayAsync(Money amount, PreviewTicketClosingContext closingContext, CancellationToken cancellationToken)
        {
            if (closingContext == null)
            {
                throw new ArgumentNullException(nameof(closingContext));
            }

            var cts = new CancellationTokenSource(TimeSpan.FromSeconds(60));
            // The linked token cancels when either the caller cancels or 60 seconds pass, so a
            // terminal that never answers ends the wait.
            var cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, cts.Token);
            var activity = await this.interactionService.ActivityAsync("Komunikácia s platobným terminálom ...").ConfigureAwait(true);

            try
            {
                await this.SendAmountToPay(amount, cancellationTokenSource.Token).ConfigureAwait(true);
            }
            finally
            {
                // Ending the activity in finally clears it on success, failure and cancellation
                // alike, and a null activity is tolerated.
                activity?.EndActivity();
            }
        }

        /// <summary>
        /// PosTerminalService calls this only when IsStornoEnabled is true, which is false here.
        /// </summary>
        public virtual Task RollbackLastTransactionAsync(Money amount, CancellationToken cancellationToken) => throw new NotImplementedException();

        protected abstract Task SendAmountToPay(Money amount, CancellationToken cancellationToken);
    }
}
