/*
 * Holds the event data for a changed product licence and for a daily sales report that was created
 * or updated. Each class carries one read-only value.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using System;
    using CyroRex.mPOS.Core.Models;

    public sealed class LicenceChangedEventArgs : EventArgs
    {
        public LicenceChangedEventArgs(ProductLicence licence)
        {
            Licence = licence;
        }

        public ProductLicence Licence { get; }
    }

    public sealed class DailySalesReportCreatedEventArgs : EventArgs
    {
        public DailySalesReportCreatedEventArgs(DailySalesReport dailySalesReport)
        {
            DailySalesReport = dailySalesReport;
        }

        public DailySalesReport DailySalesReport { get; }
    }

    /// <summary>
    /// This has the same shape as the created variant; only the type tells an update apart from a
    /// creation.
    /// </summary>
    public sealed class DailySalesReportUpdatedEventArgs : EventArgs
    {
        public DailySalesReportUpdatedEventArgs(DailySalesReport dailySalesReport)
        {
            DailySalesReport = dailySalesReport;
        }

        public DailySalesReport DailySalesReport { get; }
    }
}
