// Stand-in for the product's CyroRex.mPOS.Core.Models daily sales reports: the fiscal day of a fiscal printer, its cash transfers and the print contexts.
using System;
using System.Collections.Generic;
using System.Linq;
using CyroRex.Math;

namespace CyroRex.mPOS.Core.Models
{
    public class DailySalesReport : ModelBase<DailySalesReport>
    {
        /// <summary>The report's number at its fiscal printer, given when the day is closed.</summary>
        public uint Number { get; set; }

        public string FiscalName { get; set; }

        public DateTime OpenDate { get; set; }

        public bool IsClosed { get; set; }

        /// <summary>What the fiscal printer recorded when it closed the day; null while open.</summary>
        public DailySalesReportFiscalInfo FiscalInfo { get; set; }

        public List<CashTransfer> CashTransfers { get; set; } = new List<CashTransfer>();
    }

    public class DailySalesReportFiscalInfo
    {
        public DateTime CloseDate { get; set; }
    }

    /// <summary>A deposit to or withdrawal from the cash drawer; a withdrawal's amount is negative.</summary>
    public class CashTransfer
    {
        public CashTransferType Type { get; set; }

        public Money Amount { get; set; }

        public DateTime Date { get; set; }

        public string UserName { get; set; }

        public string Note { get; set; }
    }

    public class DailySalesReportsCollection : List<DailySalesReport>
    {
        public DailySalesReportsCollection()
        {
        }

        public DailySalesReportsCollection(IEnumerable<DailySalesReport> reports)
            : base(reports ?? Enumerable.Empty<DailySalesReport>())
        {
        }

        /// <summary>The open report opened last; null when every report is closed.</summary>
        public DailySalesReport GetNewestOpenedDailySalesReportOrDefault()
        {
            return this.Where(r => !r.IsClosed).OrderByDescending(r => r.OpenDate).ThenByDescending(r => r.Number).FirstOrDefault();
        }
    }

    /// <summary>Which daily sales report to print a copy of: by number, or by the day it was made.</summary>
    public class DailySalesReportCopyContext
    {
        public int? DailySalesReportNumber { get; set; }

        public DateTime? DailySalesReportDate { get; set; }
    }

    /// <summary>A sales report over a range of days or of daily report numbers.</summary>
    public class IntervalSalesReportContext
    {
        public IntervalSalesReportContext(DateTime from, DateTime to)
        {
            DateFrom = from;
            DateTo = to;
        }

        public IntervalSalesReportContext(int from, int to)
        {
            NumberFrom = from;
            NumberTo = to;
        }

        public IntervalSalesReportContext()
        {
        }

        public DateTime? DateFrom { get; set; }

        public DateTime? DateTo { get; set; }

        public int? NumberFrom { get; set; }

        public int? NumberTo { get; set; }
    }

    /// <summary>Which receipt to print a copy of: its number, within a daily report given by number or day.</summary>
    public class RecordCopyContext
    {
        public int TicketNumber { get; set; }

        public int? DailySalesReportNumber { get; set; }

        public DateTime? DailySalesReportDate { get; set; }
    }

    /// <summary>A text the fiscal printer prints as a non-fiscal record.</summary>
    public class NonfiscalRecordContext
    {
        public string RecordBody { get; set; }
    }
}
