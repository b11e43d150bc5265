/*
 * Keeps a list of daily sales reports, newest first, and a selected range marked by two reports,
 * DsrFrom and DsrTo. SetData sorts the input and works out the reports behind each preset: the
 * open report, the latest closed one, and the first and last reports of this month and of last
 * month. Setting a preset flag to true copies its pair into DsrFrom and DsrTo, and
 * SelectedDailySalesReports then slices the sorted list between them. Presets read only what the
 * last SetData call stored, so before that call they set both ends to null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroRex.Common.Extensions;
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Infrastructure.ViewModels;

namespace CyroRex.Portos.POS.Infrastructure.Controls.Filters
{
    public class DsrRangeSelectViewModel : ViewModelBase, IDsrRangeSelectViewModel
    {
        #region Properties
        /// <summary>
        /// Preset ends, filled by SetData; each is null when no report matches.
        /// </summary>
        private DailySalesReport currentDsr;
        private DailySalesReport previousDsr;
        private DailySalesReport startOfCurrentMonthDsr;
        private DailySalesReport endOfCurrentMonthDsr;
        private DailySalesReport startOfPreviousMonthDsr;
        private DailySalesReport endOfPreviousMonthDsr;

        DailySalesReport dsrFrom;
        DailySalesReport dsrTo;

        IList<DailySalesReport> dailySalesReports;

        bool isCurrentDailySalesReportSelected;
        bool isPreviousDailySalesReportSelected;
        bool isCurrentMonthSelected;
        bool isPreviousMonthSelected;
        bool isCustomDateRangeSelected;

        /// <summary>
        /// Gives 0 while no report is chosen at that end.
        /// </summary>
        public uint DsrNumberFrom => DsrFrom?.Number ?? 0;
        public uint DsrNumberTo => DsrTo?.Number ?? 0;

        public DailySalesReport DsrFrom
        {
            get => dsrFrom;
            set => SetValue(ref dsrFrom, value);
        }

        public DailySalesReport DsrTo
        {
            get => dsrTo;
            set => SetValue(ref dsrTo, value);
        }

        public IList<DailySalesReport> DailySalesReports
        {
            get => dailySalesReports;
            set => SetValue(ref dailySalesReports, value);
        }

        /// <summary>
        /// The list is newest first, so DsrTo, the later report, sits at the lower index. For
        /// example, with [R5, R4, R3, R2], DsrFrom = R3 (index 2) and DsrTo = R5 (index 0) give
        /// count 3, and the result is R5, R4, R3.
        /// </summary>
        public DailySalesReport[] SelectedDailySalesReports
        {
            get
            {
                var dsrFrom = DsrFrom;
                var dsrTo = DsrTo;

                if (dsrFrom != null && DsrTo != null)
                {
                    var startIndex = DailySalesReports.FindIndex(i => i == dsrTo);
                    var endIndex = DailySalesReports.FindIndex(i => i == dsrFrom);
                    // Either end not being in the list, for example when it comes from older data,
                    // yields an empty array.
                    if (startIndex < 0 || endIndex < 0)
                        return new DailySalesReport[0];
                    var count = endIndex - startIndex + 1;

                    // A reversed pair gives a negative count, which is clamped to zero reports.
                    var start = System.Math.Max(0, startIndex);
                    var length = System.Math.Max(0, count);

                    return DailySalesReports
                        .Skip(start)
                        .Take(length)
                        .ToArray();
                }

                return new DailySalesReport[0];
            }
        }

        public bool IsCurrentDailySalesReportSelected
        {
            get => isCurrentDailySalesReportSelected;
            // Setting false leaves the range as it is, and no other flag is cleared here.
            set
            {
                SetValue(ref isCurrentDailySalesReportSelected, value);
                if (value)
                {
                    DsrFrom = currentDsr;
                    DsrTo = currentDsr;
                }
            }
        }

        public bool IsPreviousDailySalesReportSelected
        {
            get => isPreviousDailySalesReportSelected;
            set
            {
                SetValue(ref isPreviousDailySalesReportSelected, value);
                if (value)
                {
                    DsrFrom = previousDsr;
                    DsrTo = previousDsr;
                }
            }
        }


        public bool IsCurrentMonthSelected
        {
            get => isCurrentMonthSelected;
            set
            {
                SetValue(ref isCurrentMonthSelected, value);
                if (value)
                {
                    DsrFrom = startOfCurrentMonthDsr;
                    DsrTo = endOfCurrentMonthDsr;
                }
            }
        }

        public bool IsPreviousMonthSelected
        {
            get => isPreviousMonthSelected;
            set
            {
                SetValue(ref isPreviousMonthSelected, value);
                if (value)
                {
                    DsrFrom = startOfPreviousMonthDsr;
                    DsrTo = endOfPreviousMonthDsr;
                }
            }
        }

        public bool IsCustomDateRangeSelected
        {
            get => isCustomDateRangeSelected;
            set => SetValue(ref isCustomDateRangeSelected, value);
        }
        #endregion

        /// <summary>
        /// An empty list lets SelectedDailySalesReports run its index lookups before any SetData
        /// call.
        /// </summary>
        public DsrRangeSelectViewModel()
        {
            DailySalesReports = new List<DailySalesReport>();
        }

        #region Methods
        /// <summary>
        /// Uses local clock time; the other overload takes a fixed time instead.
        /// </summary>
        public void SetData(IEnumerable<DailySalesReport> data)
        {
            SetData(data, DateTime.Now);
        }

        public void SetData(IEnumerable<DailySalesReport> data, DateTime now)
        {
            // Newest opening date first; the range slicing and every First/Last pick below depend
            // on this order.
            DailySalesReports = data
                .OrderByDescending(dsr => dsr.OpenDate)
                .ToList();

            // Only reports with FiscalInfo are kept, since the month filters read its CloseDate.
            var closedDsrs = DailySalesReports
                .Where(dsr => dsr.FiscalInfo != null)
                .ToArray();

            // Newest report that is not closed, and newest that is.
            currentDsr = DailySalesReports.FirstOrDefault(dsr => !dsr.IsClosed);
            previousDsr = DailySalesReports.FirstOrDefault(dsr => dsr.IsClosed);

            var startOfCurrentMonth = now.StartOfMonth();
            // There is no upper bound here, so anything closed from the first of this month onward
            // counts.
            var dsrsFromCurrentMonth = closedDsrs
                .Where(dsr => dsr.FiscalInfo.CloseDate >= startOfCurrentMonth)
                .ToArray();

            // With the newest first, the last match is the month's earliest report and the first
            // is its latest.
            startOfCurrentMonthDsr = dsrsFromCurrentMonth.LastOrDefault();
            endOfCurrentMonthDsr = dsrsFromCurrentMonth.FirstOrDefault();

            var startOfPreviousMonth = now.StartOfPreviousMonth();
            var endOfPreviousMonth = now.EndOfPreviousMonth();

            // Both bounds are inclusive.
            var dsrsFromPreviousMonth = closedDsrs
                .Where(dsr => dsr.FiscalInfo.CloseDate >= startOfPreviousMonth &&
                              dsr.FiscalInfo.CloseDate <= endOfPreviousMonth)
                .ToList();

            startOfPreviousMonthDsr = dsrsFromPreviousMonth.LastOrDefault();
            endOfPreviousMonthDsr = dsrsFromPreviousMonth.FirstOrDefault();
        }

        /// <summary>
        /// Picks the open report preset; with no open report both ends become null and the
        /// selection is empty.
        /// </summary>
        public void ResetSelection()
        {
            IsCurrentDailySalesReportSelected = true;
        }
        #endregion
    }
}
