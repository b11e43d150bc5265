/*
 * Drives a two-line customer display from POS ticket events. The constructor subscribes to the
 * item added, item deleted, quantity updated, close entered and closing events, then shows the
 * configured idle messages at once. Each subscribed handler hands its payload to Task.Run, so
 * formatting and the device write happen off the publisher's thread. Every path ends in Write,
 * which stops the idle timer, writes through ICustomerDisplay and restarts the timer only when the
 * text is not to be preserved. When the one-shot timer fires, the idle messages are written again.
 */
using Microsoft.Extensions.Logging;
using CyroRex.Math.Extensions;
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Infrastructure.Events;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.CustomerDisplayModule.Models;
using Prism.Events;
using System;
using System.Globalization;
using System.Linq;
using System.Timers;

namespace CyroRex.Portos.POS.Modules.CustomerDisplayModule.Services
{
    internal class CustomerDisplayService : IDisposable
    {
        /// <summary>
        /// Copied from the settings once at construction, so later changes to the settings values
        /// do not reach the display.
        /// </summary>
        private readonly string[] idleMessages;
        /// <summary>
        /// AutoReset is false, so the timer raises Elapsed once per Start, after IdleTimeout
        /// milliseconds.
        /// </summary>
        private readonly Timer idleTimer;

        private readonly ICustomerDisplay customerDisplay;
        private readonly IFormatProvider culture;
        private readonly IRoundingService roundingService;
        private readonly IEventAggregator eventAggregator;
        private readonly ILogger logger;

        public CustomerDisplayService(
            CustomerDisplayModuleSettings settings,
            ICustomerDisplay customerDisplay, 
            IEventAggregator eventAggregator,
            IRoundingService roundingService,
            ILoggerFactory loggerFactory)
        {
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            if (loggerFactory == null)
            {
                throw new ArgumentNullException(nameof(loggerFactory));
            }

            this.customerDisplay = customerDisplay ?? throw new ArgumentNullException(nameof(customerDisplay));
            this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            this.roundingService = roundingService ?? throw new ArgumentNullException(nameof(roundingService));

            this.logger = loggerFactory.CreateLogger<CustomerDisplayService>();

            // Invariant culture fixes number formatting regardless of the machine culture: 1234.5
            // with N2 becomes 1,234.50, with a comma group separator and a dot decimal point.
            this.culture = CultureInfo.InvariantCulture;

            this.idleMessages = settings.IdleMessages.ToArray();

            // Interval must be positive; an IdleTimeout of zero or less makes the Timer setter
            // throw ArgumentException here, which fails construction.
            this.idleTimer = new Timer
            {
                AutoReset = false,
                Interval = settings.IdleTimeout
            };
            this.idleTimer.Elapsed += IdleTimer_Elapsed;

            // The casts pick the EventContext overload, because OnTicketItemAdded,
            // OnTicketCloseEntered and OnTicketPaymentsSummaryEntered each have two overloads and
            // the bare method group would be ambiguous; the Impl-named handlers need no cast.
            this.eventAggregator.GetEvent<TicketItemAddedEvent>().Subscribe((Action<Prism.Events.EventContext<TicketItemAddedEventArgs>>)OnTicketItemAdded, true);
            this.eventAggregator.GetEvent<TicketItemDeletedEvent>().Subscribe(OnTicketItemDeleted, true);
            this.eventAggregator.GetEvent<TicketItemQuantityUpdatedEvent>().Subscribe(OnTicketItemQuantityUpdated, true);
            this.eventAggregator.GetEvent<TicketCloseEnteredEvent>().Subscribe((Action<Prism.Events.EventContext<TicketCloseEnteredEventArgs>>)OnTicketCloseEntered, true);
            this.eventAggregator.GetEvent<TicketClosingEvent>().Subscribe((Action<Prism.Events.EventContext<TicketClosingEventArgs>>)OnTicketPaymentsSummaryEntered, true);

            // Written with preserveText true, so the timer is not started and the idle text stays
            // until the first ticket event.
            this.WriteIdleMessages();
        }

        private void OnTicketItemAdded(Prism.Events.EventContext<TicketItemAddedEventArgs> e)
        {
            // Task.Run returns at once, so an exception thrown by Write inside the task does not
            // reach the publisher and shows up only in the log.
            System.Threading.Tasks.Task.Run(() =>
            {
                this.OnTicketItemAdded(e.Payload);
            });
        }

        private void OnTicketItemAdded(TicketItemAddedEventArgs e)
        {
            var ticketItem = e.TicketItem;
            var ticket = e.Ticket;
            this.WriteTicketItemInfo(ticketItem.Quantity, ticketItem.Plu, ticketItem.TotalPriceNetto, ticket.TotalAmountNetto);
        }

        private void OnTicketItemDeleted(Prism.Events.EventContext<TicketItemDeletedEventArgs> e)
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                this.OnTicketItemDeletedImpl(e.Payload);
            });
        }

        private void OnTicketItemDeletedImpl(TicketItemDeletedEventArgs e)
        {
            var ticketItem = e.TicketItem;
            var ticket = e.Ticket;
            // Quantity and item amount are negated so the removal shows with a minus sign on both
            // lines, followed by the ticket total after removal.
            this.WriteTicketItemInfo(ticketItem.Quantity * -1m, ticketItem.Plu, ticketItem.TotalPriceNetto * -1m, ticket.TotalAmountNetto);
        }

        private void OnTicketItemQuantityUpdated(Prism.Events.EventContext<TicketItemQuantityUpdatedEventArgs> e)
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                this.OnTicketItemQuantityUpdatedImpl(e.Payload);
            });
        }

        private void OnTicketItemQuantityUpdatedImpl(TicketItemQuantityUpdatedEventArgs e)
        {
            var ticketItem = e.TicketItem;
            var deltaQuantity = e.QuantityDelta;
            // The delta may be negative, and the line amount is delta times unit price, so a delta
            // of 3 at 1.20 gives 3.60; the null total drops the Suma column from the second line.
            this.WriteTicketItemInfo(deltaQuantity, ticketItem.Plu, deltaQuantity.Amount * ticketItem.UnitPriceNetto, null);
        }

        private void WriteTicketItemInfo(
            CyroRex.Math.Quantity itemQuantity,
            TicketItemPlu itemPlu,
            CyroRex.Math.Money itemAmount,
            CyroRex.Math.Money? ticketTotalAmount)
        {
            var format = this.culture;

            // Description is preferred, and Name is the fallback when Description is null or
            // empty.
            var itemName = !string.IsNullOrEmpty(itemPlu.Description) ? itemPlu.Description : itemPlu.Name;

            var line1 = string.Format(format, "{0}x {1}", itemQuantity.Amount, itemName);

            string line2;
            if (ticketTotalAmount.HasValue)
            {
                // The item amount is left-aligned in 7 characters and the total right-aligned in
                // 7, so 12.5 and 103.4 give "12.50   Suma: 103.40"; wider values are not cut and
                // lengthen the line.
                line2 = string.Format(format, "{0,-7:N2} Suma:{1,7:N2}", itemAmount.Amount, ticketTotalAmount.Value.Amount);
            }
            else
            {
                line2 = string.Format(format, "{0,-7:N2}", itemAmount.Amount);
            }

            var lines = new[]
            {
                line1,
                line2
            };

            this.Write(lines, preserveText: true);
        }

        private void OnTicketCloseEntered(Prism.Events.EventContext<TicketCloseEnteredEventArgs> e)
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                this.OnTicketCloseEntered(e.Payload);
            });
        }

        private void OnTicketCloseEntered(TicketCloseEnteredEventArgs e)
        {
            var format = this.culture;

            var totalAmount = e.Ticket.TotalAmountNetto;
            // The rounded total goes on the first line and the unrounded total on the second, each
            // right-aligned in a fixed-width field.
            var roundedAmount = this.roundingService.RoundAmount(totalAmount);

            var line1 = string.Format(format, "V hotovosti {0,8:N2}", roundedAmount.Amount);
            var line2 = string.Format(format, "Kartou    {0,10:N2}", totalAmount.Amount);

            var lines = new[]
            {
                line1,
                line2
            };

            this.Write(lines, preserveText: true);
        }

        private void OnTicketPaymentsSummaryEntered(Prism.Events.EventContext<TicketClosingEventArgs> e)
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                this.OnTicketPaymentsSummaryEntered(e.Payload);
            });
        }

        private void OnTicketPaymentsSummaryEntered(TicketClosingEventArgs e)
        {
            var format = this.culture;

            var ticket = e.Ticket;

            var ticketCurrencyLabel = ticket.CurrencyLabel;
            var ticketPayments = ticket.Payments;

            // Positive payments are summed as the amount received and negative ones as the amount
            // returned; Abs shows the returned sum without its sign, so payments of 20.00 and
            // -4.60 show as 20.00 and 4.60.
            var paidAmountMoney = ticketPayments
                .Where(p => p.Amount.Amount > 0m)
                .SumToDomesticOrDefault(p => p.Amount, ticketCurrencyLabel);

            var remainingAmountMoney = ticketPayments
                .Where(p => p.Amount.Amount < 0m)
                .SumToDomesticOrDefault(p => p.Amount, ticketCurrencyLabel);

            var line1 = string.Format(format, "Prijal:{0,9:N2} {1,3}", paidAmountMoney.Amount, paidAmountMoney.CurrencyLabel);
            var line2 = string.Format(format, "Vrátiť:{0,9:N2} {1,3}", System.Math.Abs(remainingAmountMoney.Amount), remainingAmountMoney.CurrencyLabel);

            var lines = new[]
            {
                line1,
                line2
            };

            // Only this screen passes preserveText false, so only after it does the idle timer run
            // and bring back the idle messages.
            this.Write(lines, preserveText: false);
        }

        private void IdleTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            this.WriteIdleMessages();
        }

        private void WriteIdleMessages()
        {
            this.Write(idleMessages, preserveText: true);
        }

        private void Write(string[] lines, bool preserveText = false)
        {
            // Stopping first cancels any pending idle countdown so that it does not replace the
            // text written here; Stop has no effect when the timer is not running.
            this.idleTimer.Stop();

            try
            {
                this.customerDisplay.Write(lines);
            }
            catch (Exception ex)
            {
                // Write failures are logged, then rethrown wrapped in InvalidOperationException,
                // and the timer stays stopped after a failed write.
                var message = $"Nepodarilo sa zapísať správu na zákaznícky displej.";
                this.logger.LogError(ex, message);

                throw new InvalidOperationException(message, ex);
            }

            if (!preserveText)
            {
                this.idleTimer.Start();
            }
        }

        public void Dispose()
        {
            // Releases the device through ICustomerDisplay first, then the timer.
            this.customerDisplay.Dispose();
            this.idleTimer.Dispose();
        }
    }
}
