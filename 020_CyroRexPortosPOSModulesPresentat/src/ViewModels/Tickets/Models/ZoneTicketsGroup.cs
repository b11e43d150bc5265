/*
 * Presents one zone's tables and tracks the selected one. The constructor builds a view model for
 * each table item, sorted by name. It also subscribes to the ticket collection, so every change
 * rebuilds each table's ticket list. Selecting a table narrows the filter to that table. Grid mode
 * clears the selection but remembers it, and other modes restore it or the first table. Activation
 * reapplies the display mode only when it changed, then points the filter at this zone. New
 * tickets are named after the selected table and located at it.
 */
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Infrastructure.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Tickets.Models
{
    public class ZoneTicketsGroup : TicketsGroup
    {
        private TableViewModel selectedTable;
        /// <summary>
        /// Table remembered when grid mode cleared the selection, so a later non-grid mode can
        /// restore it.
        /// </summary>
        private TableViewModel forceablyUnselectedTable;
        /// <summary>
        /// Null until the first activation, which therefore always runs OnDisplayModeChanged.
        /// </summary>
        private TicketDisplayMode? lastDisplayMode;

        private readonly String zoneName;
        private readonly ObservableCollection<ITicketViewModel> tickets;

        public ZoneTicketsGroup(Zone zone, ObservableCollection<ITicketViewModel> tickets, TicketFilter filter)
            : base(zone?.Name, MaterialDesignThemes.Wpf.PackIconKind.TableChair, filter)
        {
            if (zone == null)
            {
                throw new ArgumentNullException(nameof(zone));
            }

            this.zoneName = zone.Name;

            this.tickets = tickets;
            this.tickets.CollectionChanged += this.tickets_CollectionChanged;

            // Only items flagged as tables become TableViewModels, ordered by name, e.g. items B,
            // A and a non-table C give tables A, B.
            IEnumerable<TableViewModel> tables = zone.Items
                .Where(i => i.IsTable)
                .OrderBy(i => i.Name)
                .Select(zoneItem => new TableViewModel(zoneItem));
            this.Tables = new ObservableCollection<TableViewModel>(tables);
        }

        public ObservableCollection<TableViewModel> Tables { get; }

        public TableViewModel SelectedTable
        {
            get => this.selectedTable;
            set => SetValue(ref this.selectedTable, value);
        }

        protected override void OnPropertyChanged(Object sender, String propertyName)
        {
            base.OnPropertyChanged(sender, propertyName);

            if (propertyName == nameof(SelectedTable))
            {
                // Keeps the filter's table criterion in step with the selection; a null selection
                // sets it to null.
                this.Filter.LocationTableName = this.SelectedTable?.Name;
            }
        }

        public override void OnTicketsUpdated()
        {
            base.OnTicketsUpdated();

            RefreshTables();
        }

        public override void OnDisplayModeChanged(TicketDisplayMode newDisplayMode)
        {
            // Example: with table T2 selected, switching to Grid remembers T2 and clears the
            // selection, which also clears the filter's table; switching back selects T2 again.
            if (newDisplayMode == TicketDisplayMode.Grid)
            {
                this.forceablyUnselectedTable = this.SelectedTable;
                this.SelectedTable = null;
            }
            else
            {
                if (this.SelectedTable == null)
                {
                    // With nothing remembered, this falls back to the first table, or null when
                    // the zone has no tables.
                    this.SelectedTable = this.forceablyUnselectedTable ?? this.Tables.FirstOrDefault();
                }
            }

            // Also written by SetLastDisplayMode, so direct calls from outside are remembered too.
            this.lastDisplayMode = newDisplayMode;
        }

        private void tickets_CollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
            this.RefreshTables();
        }

        public override void OnActivated(TicketDisplayMode currentDisplayMode)
        {
            base.OnActivated(currentDisplayMode);

            SetLastDisplayMode(currentDisplayMode);

            // Runs after the display mode is applied, so the table name it writes reflects any
            // selection change made there.
            SetFilter();
        }

        private void SetLastDisplayMode(TicketDisplayMode selectedDisplayMode)
        {
            // Applied only on first activation or when the mode differs from the last one
            // applied, so a repeated mode keeps the remembered table.
            if (!this.lastDisplayMode.HasValue || this.lastDisplayMode != selectedDisplayMode)
            {
                OnDisplayModeChanged(selectedDisplayMode);
                this.lastDisplayMode = selectedDisplayMode;
            }
        }

        private void SetFilter()
        {
            var filter = Filter;
            filter.HasLocation = true;
            filter.LocationZoneName = this.zoneName;
            filter.LocationTableName = this.SelectedTable?.Name;
            filter.PurchaseType = null;
        }

        public override void OnTicketCreating(ref ITicketViewModel ticketViewModel)
        {
            base.OnTicketCreating(ref ticketViewModel);

            // Without a selected table, as in grid mode, the new ticket keeps the name and
            // location it already had.
            var selectedTableName = this.SelectedTable?.Name;
            if (selectedTableName != null)
            {
                ticketViewModel.Name = selectedTableName;
                ticketViewModel.Location = new TicketLocation(selectedTableName, this.zoneName);
            }
        }


        private void RefreshTables()
        {
            // Tickets are narrowed to this zone once, then split per table. A zone ticket whose
            // table name matches no table lands in no list.
            var ticketsInZone = this.tickets
                .Where(i => i.Location?.ZoneName == this.zoneName)
                .ToArray();

            foreach (var table in this.Tables)
            {
                var tableName = table.Name;

                var ticketsInZoneAndTable = ticketsInZone
                    .Where(i => i.Location?.TableName == tableName)
                    .ToArray();

                // Clearing before adding rebuilds each list fully, so a ticket moved or removed
                // leaves its old table.
                table.Tickets.Clear();
                table.Tickets.AddRange(ticketsInZoneAndTable);
            }
        }
    }
}
