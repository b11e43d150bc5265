// Stand-in for the product's CyroRex.mPOS.Core.Models ticket records: where a ticket stands and how it was closed.
using System;
using Newtonsoft.Json;

namespace CyroRex.mPOS.Core.Models
{
    /// <summary>The table of a zone a ticket belongs to.</summary>
    public struct TicketLocation : IEquatable<TicketLocation>
    {
        [JsonConstructor]
        public TicketLocation(string tableName, string zoneName)
        {
            TableName = tableName;
            ZoneName = zoneName;
        }

        public string TableName { get; }

        public string ZoneName { get; }

        public bool Equals(TicketLocation other) => TableName == other.TableName && ZoneName == other.ZoneName;

        public override bool Equals(object obj) => obj is TicketLocation other && Equals(other);

        public override int GetHashCode() => (TableName ?? string.Empty).GetHashCode() ^ (ZoneName ?? string.Empty).GetHashCode();

        public static bool operator ==(TicketLocation a, TicketLocation b) => a.Equals(b);

        public static bool operator !=(TicketLocation a, TicketLocation b) => !a.Equals(b);
    }

    /// <summary>How a ticket was closed: when, where, by whom, on which fiscal printer and under which numbers.</summary>
    public class TicketCloseInfo
    {
        public DateTime CloseDate { get; set; }

        public string DeviceName { get; set; }

        public string UserName { get; set; }

        public string FiscalName { get; set; }

        /// <summary>The receipt's number within its daily sales report.</summary>
        public uint Number { get; set; }

        public uint DailySalesReportNumber { get; set; }

        public string DailySalesReportId { get; set; }
    }
}
