/*
 * Contract for a view model that selects daily sales reports by range: current or previous report,
 * current or previous month, or a custom dates range, exposing the selected reports.
 */
using CyroRex.mPOS.Core.Models;
using System.Collections.Generic;

namespace CyroRex.Portos.POS.Infrastructure.Controls.Filters
{
    public interface IDsrRangeSelectViewModel
    {
        DailySalesReport[] SelectedDailySalesReports { get; }
        bool IsCurrentDailySalesReportSelected { get; set; }
        bool IsPreviousDailySalesReportSelected { get; set; }
        bool IsCurrentMonthSelected { get; set; }
        bool IsPreviousMonthSelected { get; set; }
        bool IsCustomDateRangeSelected { get; set; }

        void SetData(IEnumerable<DailySalesReport> dailySalesReports);
        void ResetSelection();
    }
}
