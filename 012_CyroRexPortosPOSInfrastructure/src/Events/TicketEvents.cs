using System;
using CyroRex.Math;
using CyroRex.mPOS.Core.Models;
using Prism.Events;

namespace CyroRex.Portos.POS.Infrastructure.Events
{
    /// <summary>
    /// Published when a PLU is picked for sale; a subscriber may change the PLU or the quantity
    /// before the item is added.
    /// </summary>
    public sealed class PluSelectedEvent : PubSubEvent<PluSelectedEventArgs>
    {
    }

    public sealed class PluSelectedEventArgs : EventArgs
    {
        public PluSelectedEventArgs(Plu plu, decimal? quantity)
        {
            Plu = plu;
            Quantity = quantity;
        }

        public Plu Plu { get; set; }

        /// <summary>
        /// The amount in the PLU's unit; null when none was given.
        /// </summary>
        public decimal? Quantity { get; set; }
    }

    public sealed class SaleEnteredEvent : PubSubEvent<Ticket>
    {
    }

    public sealed class TicketClosedEvent : PubSubEvent<Ticket>
    {
    }

    public sealed class TicketUpdatedEvent : PubSubEvent<TicketUpdatedEventArgs>
    {
    }

    public sealed class TicketUpdatedEventArgs : EventArgs
    {
        public TicketUpdatedEventArgs(Ticket value)
        {
            Value = value;
        }

        public Ticket Value { get; }
    }

    public sealed class TicketItemAddedEvent : PubSubEvent<TicketItemAddedEventArgs>
    {
    }

    public sealed class TicketItemAddedEventArgs : EventArgs
    {
        public TicketItemAddedEventArgs(TicketItem ticketItem, Ticket ticket)
        {
            TicketItem = ticketItem;
            Ticket = ticket;
        }

        public TicketItem TicketItem { get; }

        public Ticket Ticket { get; }
    }

    public sealed class TicketItemDeletedEvent : PubSubEvent<TicketItemDeletedEventArgs>
    {
    }

    public sealed class TicketItemDeletedEventArgs : EventArgs
    {
        public TicketItemDeletedEventArgs(TicketItem ticketItem, Ticket ticket)
        {
            TicketItem = ticketItem;
            Ticket = ticket;
        }

        public TicketItem TicketItem { get; }

        public Ticket Ticket { get; }
    }

    public sealed class TicketItemQuantityUpdatedEvent : PubSubEvent<TicketItemQuantityUpdatedEventArgs>
    {
    }

    public sealed class TicketItemQuantityUpdatedEventArgs : EventArgs
    {
        public TicketItemQuantityUpdatedEventArgs(TicketItem ticketItem, Quantity quantityDelta)
        {
            TicketItem = ticketItem;
            QuantityDelta = quantityDelta;
        }

        public TicketItem TicketItem { get; }

        /// <summary>
        /// The change of the quantity; negative when it was cut.
        /// </summary>
        public Quantity QuantityDelta { get; }
    }

    /// <summary>
    /// Published when the closing screen of a ticket is entered.
    /// </summary>
    public sealed class TicketCloseEnteredEvent : PubSubEvent<TicketCloseEnteredEventArgs>
    {
    }

    public sealed class TicketCloseEnteredEventArgs : EventArgs
    {
        public TicketCloseEnteredEventArgs(Ticket ticket)
        {
            Ticket = ticket;
        }

        public Ticket Ticket { get; }
    }

    /// <summary>
    /// Published when the payments of a ticket are entered and it is about to close.
    /// </summary>
    public sealed class TicketClosingEvent : PubSubEvent<TicketClosingEventArgs>
    {
    }

    public sealed class TicketClosingEventArgs : EventArgs
    {
        public TicketClosingEventArgs(Ticket ticket)
        {
            Ticket = ticket;
        }

        public Ticket Ticket { get; }
    }

    /// <summary>
    /// Published before a ticket closes; a subscriber may cancel the closing with a reason.
    /// </summary>
    public sealed class PreviewTicketClosingEvent : PubSubEvent<PreviewTicketClosingContext>
    {
    }

    public sealed class PreviewTicketClosingContext
    {
        public PreviewTicketClosingContext(Ticket ticket)
        {
            Ticket = ticket ?? throw new ArgumentNullException(nameof(ticket));
        }

        public Ticket Ticket { get; }

        public bool IsClosingCancelled { get; private set; }

        public string CancellationReason { get; private set; }

        /// <summary>
        /// Text printed at the foot of the receipt; footers added by several subscribers are
        /// printed one under another.
        /// </summary>
        public string TicketFooter { get; private set; }

        public void CancelTicketClosing(string reason)
        {
            IsClosingCancelled = true;
            CancellationReason = reason;
        }

        public void AddTicketFooter(string footer)
        {
            TicketFooter = string.IsNullOrEmpty(TicketFooter) ? footer : TicketFooter + Environment.NewLine + footer;
        }
    }

    public sealed class TicketClosingFailedEvent : PubSubEvent<TicketClosingFailedContext>
    {
    }

    public sealed class TicketClosingFailedContext
    {
        public TicketClosingFailedContext(Ticket ticket, Exception exception)
        {
            Ticket = ticket ?? throw new ArgumentNullException(nameof(ticket));
            Exception = exception;
        }

        public Ticket Ticket { get; }

        public Exception Exception { get; }
    }
}
