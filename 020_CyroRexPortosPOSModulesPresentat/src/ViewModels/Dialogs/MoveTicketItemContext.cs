/*
 * Holds the editable state for moving a ticket item from one ticket to another. Quantity, discount
 * rate and gross unit price start from the source item and are checked by
 * MoveTicketItemContextValidator. Split then takes the chosen quantity off the source item and
 * gives the new item the edited discount and price. It drops the source item from its ticket once
 * no quantity is left, and merges the new item into the destination ticket. Release clears the
 * ticket and item references, after which Split can no longer run.
 */
using CyroRex.Common.Extensions;
using CyroRex.Data.DomainModel;
using CyroRex.Math;
using CyroRex.mPOS.Core.Extensions;
using CyroRex.mPOS.Core.Models;
using CyroRex.NData;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Extensions;
using System;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Dialogs
{
    internal sealed class MoveTicketItemContext : ValidationObject
    {
        #region Private fields

        private decimal discountRate;
        private Quantity quantity;
        private Money unitPrice;

        /// <summary>
        /// Passed unchanged to MergeOrAdd on the destination ticket's items when the split-off item
        /// is added.
        /// </summary>
        private readonly decimal maxQuantity;

        #endregion

        public MoveTicketItemContext(Ticket sourceTicket, Ticket destinationTicket, TicketItem sourceTicketItem, decimal maxQuantity)
            : base(new MoveTicketItemContextValidator(sourceTicketItem.Quantity, sourceTicketItem.Plu.IsSplittable))
        {
            if (sourceTicket == null)
                throw new ArgumentNullException(nameof(sourceTicket));
            if (sourceTicketItem == null)
                throw new ArgumentNullException(nameof(sourceTicketItem));
            if (!sourceTicket.Items.Contains(sourceTicketItem))
                throw new ArgumentException("Ticket item does not exist in source ticket items.", nameof(sourceTicketItem));

            SourceTicket = sourceTicket;
            DestinationTicket = destinationTicket ?? throw new ArgumentNullException(nameof(destinationTicket));

            SourceTicketItem = sourceTicketItem;

            this.maxQuantity = maxQuantity;

            // Defaults match the source item, so unless edited the whole quantity moves with the
            // same discount and price.
            Quantity = sourceTicketItem.Quantity;
            DiscountRate = sourceTicketItem.DiscountRate;
            UnitPrice = sourceTicketItem.UnitPriceBrutto;
        }

        public Ticket SourceTicket { get; private set; }
        public Ticket DestinationTicket { get; private set; }

        public TicketItem SourceTicketItem { get; private set; }

        public Quantity Quantity
        {
            get => quantity;
            set
            {
                if (value != quantity)
                {
                    quantity = value;
                    RaisePropertyChanged(nameof(Quantity));
                }
            }
        }

        public decimal DiscountRate
        {
            get => discountRate;
            set
            {
                if (value != discountRate)
                {
                    discountRate = value;
                    // Notifies every property rather than only DiscountRate, so bindings re-read
                    // all values when the rate changes.
                    RaiseAllPropertiesChanged();
                }
            }
        }

        public Money UnitPrice
        {
            get => unitPrice;
            set
            {
                if (value != unitPrice)
                {
                    unitPrice = value;
                    RaisePropertyChanged(nameof(UnitPrice));
                }
            }
        }

        public void Split()
        {
            // The edited values and references are read into locals once, before any ticket is
            // changed.
            var quantity = Quantity;
            var unitPrice = UnitPrice;
            var discountRate = DiscountRate;

            var sourceTicket = SourceTicket;
            var destinationTicket = DestinationTicket;
            var sourceTicketItem = SourceTicketItem;

            var ticketItem = sourceTicketItem.Split(quantity);
            ticketItem.DiscountRate = discountRate;
            ticketItem.UnitPriceBrutto = unitPrice;

            // Checked after the split: moving the full quantity leaves the source item at zero,
            // and it is then taken off the source ticket instead of staying as an empty line.
            if (sourceTicketItem.HasZeroQuantity())
                sourceTicket.Items.Remove(sourceTicketItem);

            // The destination may merge the item into a matching line or add it as a new one, with
            // maxQuantity handed along.
            destinationTicket.Items.MergeOrAdd(ticketItem, maxQuantity);
        }

        public void Release()
        {
            SourceTicket = null;
            DestinationTicket = null;
            SourceTicketItem = null;
        }
    }
}
