/*
 * Appends a line to a file for each negative quantity change or deletion of a ticket item that has
 * no Id. The constructor subscribes to the principal, quantity-update and deletion events; the
 * principal handler keeps the current authenticated identity, which the other two read when they
 * build a line. Quantity updates and deletions are both turned into a negative quantity delta and
 * handed to the thread pool, where the same check and write runs.
 */
using Microsoft.Extensions.Logging;
using CyroRex.Math;
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Infrastructure.Events;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.SaleDeletionsModule.Extensions;
using CyroRex.Portos.POS.Modules.SaleDeletionsModule.Models;
using Prism.Events;
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace CyroRex.Portos.POS.Modules.SaleDeletionsModule.Services
{
    internal class SaleDeletionsService
    {
        /// <summary>
        /// Written by the principal handler and read from pool threads; null until an authenticated
        /// principal arrives, or when the principal is not authenticated.
        /// </summary>
        private Identity identity;
        private readonly string filePath;
        private readonly Encoding encoding;
        private readonly IFormatProvider culture;
        private readonly IEventAggregator eventAggregator;
        private readonly ILogger logger;
        /// <summary>
        /// Serialises file appends from handlers that may run at the same time on pool threads.
        /// </summary>
        private readonly object fileLock = new object();
        private const char SeparatorChar = ';';

        public SaleDeletionsService(
            SaleDeletionModuleSettings settings,
            IEventAggregator eventAggregator,
            ILoggerFactory loggerFactory)
        {
            filePath = settings.FilePath;
            encoding = Encoding.UTF8;
            culture = CultureInfo.InvariantCulture;
            this.eventAggregator = eventAggregator;
            logger = loggerFactory.CreateLogger<SaleDeletionsService>();

            // Strong subscriptions keep this instance alive, since the module does not hold on to
            // it.
            this.eventAggregator
                .GetEvent<PrincipalChangedEvent>()
                .Subscribe(OnPrincipalChanged, keepSubscriberReferenceAlive: true);

            this.eventAggregator
                .GetEvent<TicketItemQuantityUpdatedEvent>()
                .Subscribe(OnTicketItemQuantityUpdated, keepSubscriberReferenceAlive: true);

            this.eventAggregator.GetEvent<TicketItemDeletedEvent>()
                .Subscribe(OnTicketItemDeleted, keepSubscriberReferenceAlive: true);

            logger.LogDebug("Sale deletions logger will be appending messages to file: {filePath}", filePath);
        }

        private void OnPrincipalChanged(Principal principal)
        {
            var identity = principal.Identity;
            this.identity = identity.IsAuthenticated ? identity : null;
        }

        private void OnTicketItemQuantityUpdated(
            Prism.Events.EventContext<TicketItemQuantityUpdatedEventArgs> e)
        {
            // The file append runs off the publishing thread; several events may run
            // concurrently and lines are not ordered.
            Task.Run(() => OnTicketItemQuantityUpdatedImpl(e.Payload));
        }

        private void OnTicketItemQuantityUpdatedImpl(TicketItemQuantityUpdatedEventArgs e)
        {
            HandleNegativeTicketItemQuantityChange(e.TicketItem, e.QuantityDelta);
        }

        private void OnTicketItemDeleted(
            Prism.Events.EventContext<TicketItemDeletedEventArgs> e)
        {
            Task.Run(() => OnTicketItemDeletedImpl(e.Payload));
        }

        private void OnTicketItemDeletedImpl(TicketItemDeletedEventArgs e)
        {
            TicketItem ticketItem = e.TicketItem;
            // A deleted item counts as removing its whole quantity: a quantity of 3 gives a delta
            // of -3, which passes the negative check.
            Quantity quantityDelta = ticketItem.Quantity * -1;
            HandleNegativeTicketItemQuantityChange(ticketItem, quantityDelta);
        }

        private void HandleNegativeTicketItemQuantityChange(TicketItem ticketItem, Quantity quantityDelta)
        {
            bool isNewTicketItem = !ticketItem.Id.HasValue;
            bool isNegativeQuantity = quantityDelta.Amount < 0;

            // Only a negative change on an item without an Id is written; a reduction on an item
            // that has an Id, or any increase, is skipped.
            if (isNewTicketItem && isNegativeQuantity)
            {
                char sc = SeparatorChar;
                string d = DateTime.Now.ToString("dd.MM.yyy HH:mm:ss", culture);
                // With no identity this is null, and string.Join writes an empty cell, giving two
                // adjacent separators.
                string u = identity?.Name.ToCsvCell(sc);
                string p = ticketItem.Plu.Name.ToCsvCell(sc);
                string q = quantityDelta.ToString().ToCsvCell(sc);

                // The cells are time, user, PLU name and quantity in that order, joined by ';'.
                string csv = string.Join(sc.ToString(culture), d, u, p, q);

                // Each event appends one line, one append at a time; a failure here is thrown
                // inside the task and is not logged.
                lock (fileLock)
                    File.AppendAllText(filePath, csv + Environment.NewLine, encoding);
            }
        }
    }
}
