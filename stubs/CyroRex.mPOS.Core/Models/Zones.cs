// Stand-in for the product's CyroRex.mPOS.Core.Models zones: the rooms of the place and the tables drawn in them.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CyroRex.mPOS.Core.Models
{
    public class Zone : ModelBase<Zone>
    {
        public string Name { get; set; }

        /// <summary>The fiscal printer the zone's tickets print on; empty for the device's own.</summary>
        public string DefaultFiscalName { get; set; }

        public List<ZoneItem> Items { get; set; } = new List<ZoneItem>();
    }

    public class ZoneItem
    {
        public string Name { get; set; }

        /// <summary>Tickets can stand at tables; other items (walls, bars) are only drawn.</summary>
        public bool IsTable { get; set; }

        public ZoneItemMeta Meta { get; set; } = new ZoneItemMeta();
    }

    /// <summary>How a zone item is drawn: its centre, size, turn in degrees, shape and colour.</summary>
    public class ZoneItemMeta
    {
        public Coordinates Position { get; set; }

        public decimal Width { get; set; }

        public decimal Height { get; set; }

        public double Rotation { get; set; }

        public ZoneItemShape Shape { get; set; }

        public string Color { get; set; }
    }

    public struct Coordinates
    {
        [JsonConstructor]
        public Coordinates(decimal x, decimal y)
        {
            X = x;
            Y = y;
        }

        public decimal X { get; }

        public decimal Y { get; }
    }
}
