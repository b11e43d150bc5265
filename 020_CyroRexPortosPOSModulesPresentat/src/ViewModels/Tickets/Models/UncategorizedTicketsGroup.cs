/*
 * Ticket group for tickets without a location, shown in grid mode. On activation it sets
 * HasLocation to false and the table, zone and purchase-type criteria to null. The Tables and
 * SelectedTable properties exist only to satisfy shared bindings.
 */
using System;
using System.Collections.ObjectModel;
using CyroRex.Portos.POS.Infrastructure.Models;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Tickets.Models
{
    public class UncategorizedTicketsGroup : TicketsGroup
    {
        public UncategorizedTicketsGroup(TicketFilter filter)
            : base("Nezaradené doklady", MaterialDesignThemes.Wpf.PackIconKind.TableChairRemove, filter, forcedDisplayMode: TicketDisplayMode.Grid)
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
            // False, not null: the all-tickets group leaves this null, and zone groups set it to
            // true.
            filter.HasLocation = false;
            filter.LocationTableName = null;
            filter.LocationZoneName = null;
            filter.PurchaseType = null;
        }
    }
}
