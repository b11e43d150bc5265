/*
 * Ticket group for delivery orders, shown in grid mode. Activation sets the location criteria of
 * the filter to null and restricts it to the delivery purchase type. Tickets created while the
 * group is active are stamped as delivery, so they match this same filter. The Tables and
 * SelectedTable properties exist only to satisfy shared bindings.
 */
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Infrastructure.Models;
using System;
using System.Collections.ObjectModel;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Tickets.Models
{
    public class DeliveryTicketsGroup : TicketsGroup
    {
        public DeliveryTicketsGroup(TicketFilter filter)
            : base("Rozvoz", MaterialDesignThemes.Wpf.PackIconKind.MotorbikeScooter, filter, forcedDisplayMode: TicketDisplayMode.Grid)
        {
        }

        [Obsolete("Provided only for binding purposes, to get rid of BindingExpression path error. Not meant to be used.")]
        public ObservableCollection<TableViewModel> Tables { get; }

        [Obsolete("Provided only for binding purposes, to get rid of BindingExpression path error. Not meant to be used.")]
        public TableViewModel SelectedTable { get; set; }

        public override void OnActivated(TicketDisplayMode currentDisplayMode)
        {
            base.OnActivated(currentDisplayMode);

            var filter = Filter;
            filter.HasLocation = null;
            filter.LocationTableName = null;
            filter.LocationZoneName = null;
            filter.PurchaseType = PurchaseType.Delivery;
        }

        public override void OnTicketCreating(ref ITicketViewModel ticketViewModel)
        {
            base.OnTicketCreating(ref ticketViewModel);

            // Assigned after the base hook, so delivery overrides whatever purchase type the base
            // sets.
            ticketViewModel.PurchaseType = PurchaseType.Delivery;
        }
    }
}
