/*
 * Presents one table of a floor zone for drawing. Its position and size are scaled by 100 for
 * display, and it holds the tickets at the table. TotalAmountNetto and IsEmpty are re-announced
 * whenever that ticket list changes.
 */
namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Tickets.Models
{
    using CyroRex.Common.Extensions;
    using CyroRex.Math;
    using CyroRex.Math.Extensions;
    using CyroRex.mPOS.Core.Models;
    using CyroRex.Portos.POS.Infrastructure.ViewModels;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;

    public class TableViewModel : ViewModelBase
    {
        /// <summary>
        /// Scale from zone-item units to display units. It is applied to every position and size
        /// below, but not to Rotation.
        /// </summary>
        private const decimal Multiplier = 100;

        private readonly ZoneItem zoneItem;
        private readonly Coordinates topLeftPosition;

        public TableViewModel(ZoneItem zoneItem)
        {
            this.zoneItem = zoneItem;

            var meta = zoneItem.Meta;

            var center = meta.Position;
            // Meta.Position is the centre, so the corner is found by subtracting half the size.
            // For example, centre (2, 3) with width 1 and height 0.5 gives a corner of (1.5,
            // 2.75), shown as 150 and 275.
            this.topLeftPosition = new Coordinates(center.X - (meta.Width / 2), center.Y - (meta.Height / 2));

            this.Tickets = new ObservableCollection<ITicketViewModel>();
            this.Tickets.CollectionChanged += this.Tickets_CollectionChanged;
        }

        public string Name => zoneItem.Name;

        public decimal CenterPositionX => zoneItem.Meta.Position.X * Multiplier;

        public decimal CenterPositionY => zoneItem.Meta.Position.Y * Multiplier;

        public decimal TopLeftPositionX => topLeftPosition.X * Multiplier;

        public decimal TopLeftPositionY => topLeftPosition.Y * Multiplier;

        public decimal Width => zoneItem.Meta.Width * Multiplier;

        public decimal Height => zoneItem.Meta.Height * Multiplier;

        /// <summary>
        /// The sign is flipped before display, so a stored rotation of 30 is shown as -30.
        /// </summary>
        public decimal Rotation => (decimal)(zoneItem.Meta.Rotation * -1);

        public string Color => zoneItem.Meta.Color;

        public bool IsRectangle => zoneItem.Meta.Shape == ZoneItemShape.Rectangle;

        public bool IsCircle => zoneItem.Meta.Shape == ZoneItemShape.Ellipse;

        public ObservableCollection<ITicketViewModel> Tickets { get; }

        public Money? TotalAmountNetto =>
                    this.Tickets.Sum(i => i.TotalAmountNetto);

        public bool IsEmpty => this.Tickets.Count == 0;

        /// <summary>
        /// Runs on every add, remove, replace, move or reset of Tickets. A change inside a ticket
        /// view model does not pass through here.
        /// </summary>
        private void Tickets_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.RaisePropertyChanged(nameof(this.TotalAmountNetto));
            this.RaisePropertyChanged(nameof(this.IsEmpty));
        }
    }
}
