/*
 * Ticket group that lists all tickets in grid mode. After base activation it sets the table name,
 * zone name, purchase type and HasLocation criteria of the filter to null. The Tables and
 * SelectedTable properties exist only so that bindings shared with zone groups resolve.
 */
using System;
using System.Collections.ObjectModel;
using CyroRex.Portos.POS.Infrastructure.Models;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Tickets.Models
{
    public class AllTicketsGroup : TicketsGroup
    {
        public AllTicketsGroup(TicketFilter filter)
            : base("Všetky doklady", MaterialDesignThemes.Wpf.PackIconKind.SortCalendarDescending, filter, forcedDisplayMode: TicketDisplayMode.Grid)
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
            // HasLocation is left null here, while the uncategorized group sets it to false and
            // zone groups set it to true.
            filter.HasLocation = null;
            filter.LocationTableName = null;
            filter.LocationZoneName = null;
            filter.PurchaseType = null;
        }
    }
}
