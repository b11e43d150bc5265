// Stand-in for the product's CyroRex.mPOS.Core.Models orders: what a ticket sends to the order endpoints (kitchen, bar).
using System;
using System.Collections.Generic;

namespace CyroRex.mPOS.Core.Models
{
    public class Order : ModelBase<Order>
    {
        public string TicketId { get; set; }

        public string OrderEndpointName { get; set; }

        public OrderStatus Status { get; set; }

        public DateTime CreateDate { get; set; }
    }

    public class OrderStatusContext
    {
        public OrderStatus Status { get; set; }
    }

    /// <summary>Which orders to process: those of the tickets given, or all that wait when none is given.</summary>
    public class ProcessOrdersContext
    {
        public List<string> TicketIds { get; set; } = new List<string>();

        public string OrderEndpointName { get; set; }
    }

    public class OrderEndpoint : ModelBase<OrderEndpoint>
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public bool IsActive { get; set; } = true;

        /// <summary>An order endpoint is found by its name.</summary>
        public override string GetId() => Name;
    }
}
