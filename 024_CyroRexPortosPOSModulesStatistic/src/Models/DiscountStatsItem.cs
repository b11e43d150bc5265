/*
 * Per-employee discount totals: StatsService makes one per employee on that employee's first
 * ticket with discounted items. It then adds each such ticket's discount amount, its discounted
 * item count and one ticket to it.
 */
using CyroRex.Math;
using System;

namespace CyroRex.Portos.POS.Modules.StatisticsModule.Models
{
    public sealed class DiscountStatsItem
    {
        public DiscountStatsItem(string employeeName, string currencyLabel)
        {
            // Blank names throw, so EmployeeName is never empty or whitespace.
            if (string.IsNullOrWhiteSpace(employeeName))
                throw new ArgumentException("Invalid employee name.", nameof(employeeName));

            this.EmployeeName = employeeName;
            this.TotalDiscountAmount = new Money(currencyLabel);
        }

        public string EmployeeName { get; }
                
        public uint DiscountedTicketItemsCount { get; set; }
        
        public uint DiscountedTicketsCount { get; set; }
        
        public Money TotalDiscountAmount { get; set; }
    }
}
