/*
 * Connects ticket closing to the payment terminal. It subscribes to the preview-closing and
 * closing-failed events and sums the ticket's card payments. It then either sends that amount to
 * the terminal or asks the terminal to roll back the last transaction. Both handlers run their
 * async work on the thread pool and block until it ends, so the publisher sees the outcome before
 * going on. A terminal failure during preview cancels the closing with a message, while a rollback
 * failure is only logged.
 */
namespace CyroRex.Portos.POS.Modules.PosTerminalModule.Services
{
    using System;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using CyroRex.Math;
    using CyroRex.Math.Extensions;
    using CyroRex.Portos.POS.Infrastructure.Events;
    using CyroRex.Portos.POS.Infrastructure.Services;
    using CyroRex.Portos.POS.Modules.PosTerminalModule.Models;
    using Microsoft.Extensions.Logging;
    using Microsoft.Extensions.Logging.Abstractions;
    using Prism.Events;

    // Handles Ticket and POS Terminal communication.
    internal class PosTerminalService
    {
        private readonly ILogger<PosTerminalService> logger;
        private readonly IEventAggregator eventAggregator;
        private readonly IPosTerminal terminal;
        private readonly IPaymentTypeManager paymentTypes;
        /// <summary>
        /// Null until the first preview-closing event fetches the credit card payment type.
        /// GetCardAmount reads it with Value, so it must be set before any sum.
        /// </summary>
        private byte? defaultCardPaymentTypeNumber;

        public PosTerminalService(
            ILoggerFactory loggerFactory,
            IPaymentTypeManager paymentTypes,
            IEventAggregator eventAggregator,
            IPosTerminal terminal)
        {
            this.logger = loggerFactory.CreateLogger<PosTerminalService>();
            this.paymentTypes = paymentTypes;
            this.eventAggregator = eventAggregator;
            this.terminal = terminal;

            // Passing true makes Prism keep a strong reference to the handlers. PosTerminalModule
            // does not store this service, so the subscriptions are what keep it in use.
            this.eventAggregator.GetEvent<PreviewTicketClosingEvent>().Subscribe(this.OnPreviewTicketClosing, true);
            this.eventAggregator.GetEvent<TicketClosingFailedEvent>().Subscribe(this.OnTicketClosingFailed, true);
        }

        private void OnPreviewTicketClosing(EventContext<PreviewTicketClosingContext> e)
        {
            if (e == null)
            {
                throw new ArgumentNullException(nameof(e));
            }

            var ticketClosingContext = e.Payload;

            try
            {
                // Task.Run moves the work off the publishing thread, so continuations inside do
                // not need that thread while Wait blocks it. When this returns, the ticket has
                // been paid or cancelled.
                Task.Run(() => this.OnPreviewTicketClosing(ticketClosingContext, CancellationToken.None)).Wait();
            }
            catch (Exception ex)
            {
                // Wait wraps failures in AggregateException, and unwrapping puts the terminal's
                // own message into the text that is shown and logged.
                if (ex is AggregateException aggregateException && aggregateException.InnerException != null)
                {
                    ex = ex.InnerException;
                }

                var errorMessage = $"Uzatvorenie účtu bolo prerušené platobným terminálom: {ex.Message}";
                ticketClosingContext.CancelTicketClosing(errorMessage);
                this.logger.LogError(ex, errorMessage);
            }
        }

        protected virtual async Task OnPreviewTicketClosing(PreviewTicketClosingContext closingContext, CancellationToken cancellationToken)
        {
            // An already cancelled closing is not charged.
            if (closingContext.IsClosingCancelled)
            {
                return;
            }

            var ticket = closingContext.Ticket;

            if (!this.defaultCardPaymentTypeNumber.HasValue)
            {
                var cardPaymentType = await this.paymentTypes.GetCreditCardAsync(cancellationToken).ConfigureAwait(true);
                this.defaultCardPaymentTypeNumber = cardPaymentType.Number;
            }

            // Zero means no card payment, so the terminal is skipped. A negative amount, such as
            // -12.50, goes on only if the terminal enables refunds. Otherwise it is logged and the
            // closing continues without the terminal.
            var amount = this.GetCardAmount(ticket);

            if (amount.Amount == decimal.Zero)
            {
                return;
            }
            else if (amount.Amount < decimal.Zero && !this.terminal.IsRefundEnabled)
            {
                this.logger.LogInformation("Payment terminal will not process transaction with amount {amount}, because refund is not allowed for this device.", amount.Amount);
                return;
            }

            await this.terminal.SendAmountToPayAsync(amount, closingContext, cancellationToken).ConfigureAwait(true);
        }

        private Money GetCardAmount(mPOS.Core.Models.Ticket ticket)
        {
            // Only payments whose type number equals the cached card type count, and
            // SumToDomesticOrDefault totals their Amount with the ticket's currency label.
            var cardAmount = ticket.Payments
                .Where(p => p.PaymentType.Number == this.defaultCardPaymentTypeNumber.Value)
                .SumToDomesticOrDefault(p => p.Amount, ticket.CurrencyLabel);

            return cardAmount;
        }

        private void OnTicketClosingFailed(EventContext<TicketClosingFailedContext> e)
        {
            if (e == null)
            {
                throw new ArgumentNullException(nameof(e));
            }

            var context = e.Payload;
            // The rollback gets its own 60-second limit because no caller token exists here.
            var cancellationTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(60));
            var cancellationToken = cancellationTokenSource.Token;

            try
            {
                Task.Run(() => this.OnTicketClosingFailedAsync(context.Ticket, cancellationToken)).Wait();
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so a failed rollback does not propagate to
                // the event publisher.
                if (ex is AggregateException aggregateException)
                {
                    ex = ex.InnerException;
                }

                this.logger.LogError(ex, "Reverzovanie poslednej transakcie zlyhalo.");
            }
        }

        protected virtual async Task OnTicketClosingFailedAsync(mPOS.Core.Models.Ticket ticket, CancellationToken cancellationToken)
        {
            this.logger.LogInformation("Handling 'ticket closing failed' event with ticket id: {id}.", ticket.Id);

            var amount = this.GetCardAmount(ticket);

            // With no card amount there is nothing to reverse, and a terminal with storno off is
            // skipped too. The rollback is therefore reached only for terminals that enable
            // storno.
            if (amount.Amount == decimal.Zero)
            {
                this.logger.LogInformation("No transaction rollback will be performed, as card amount is zero. Ticket id: {id}", ticket.Id);
                return;
            }
            else if (!this.terminal.IsStornoEnabled)
            {
                this.logger.LogInformation("Payment terminal will not process transaction refunt after ticket closure failed, because storno is not allowed for this device.", amount.Amount);
                return;
            }

            this.logger.LogInformation("Performing last transaction rollback with amount {amount} for ticket id {id}.", amount, ticket.Id);
            await this.terminal.RollbackLastTransactionAsync(amount, cancellationToken).ConfigureAwait(true);
            this.logger.LogInformation("Last transaction rollback with amount {amount} has been performed for ticket id {id}.", amount, ticket.Id);
        }
    }
}
