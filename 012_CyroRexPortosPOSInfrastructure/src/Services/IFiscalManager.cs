/*
 * Async operations on fiscals, each addressed by fiscal name and cancellable. They cover listing
 * all or only active fiscals, getting one or the default, opening the drawer, cash transfers,
 * printing record copies, overview, interval and daily sales report copies, performing the daily
 * sales report, and printing nonfiscal records. Two events report the creation and the update of
 * daily sales reports.
 */
using CyroRex.mPOS.Core.Models;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CyroRex.Portos.POS.Infrastructure.Services
{
    public interface IFiscalManager
    {
        event EventHandler<DailySalesReportCreatedEventArgs> DailySalesReportCreated;
        event EventHandler<DailySalesReportUpdatedEventArgs> DailySalesReportUpdated;

        Task<Fiscal[]> GetAll(CancellationToken token);
        Task<Fiscal[]> GetAllActive(CancellationToken token);
        Task<Fiscal> Get(string fiscalName, CancellationToken token);
        Task<Fiscal> GetDefaultFiscal(CancellationToken cancellationToken);
        Task OpenDrawer(string fiscalName, CancellationToken token);
        /// <summary>
        /// Apart from PerformDailySalesReport, this is the only action here that returns a
        /// DailySalesReport instead of a plain Task.
        /// </summary>
        Task<DailySalesReport> DoCashTransfer(string fiscalName, CashTransfer cashTransfer, CancellationToken token);
        Task PrintRecordCopy(string fiscalName, RecordCopyContext context, CancellationToken token);
        Task PrintLastRecordCopy(string fiscalName, CancellationToken token);
        Task PrintOverviewSalesReport(string fiscalName, CancellationToken token);
        Task PrintSummaryIntervalSalesReport(string fiscalName, IntervalSalesReportContext context, CancellationToken token);
        Task PrintDetailedIntervalSalesReport(string fiscalName, IntervalSalesReportContext context, CancellationToken token);
        /// <summary>
        /// Mirrors IDailySalesReportManager.PerformDailySalesReportAsync; both take a fiscal name
        /// and return a DailySalesReport.
        /// </summary>
        Task<DailySalesReport> PerformDailySalesReport(string fiscalName, CancellationToken token);
        Task PrintDailySalesReportCopy(string fiscalName, DailySalesReportCopyContext context, CancellationToken token);
        Task PrintLastDailySalesReportCopy(string fiscalName, CancellationToken token);
        // nonfiscal receipt operations
        Task PrintNonfiscalRecord(string fiscalName, NonfiscalRecordContext nonfiscalRecord, CancellationToken token);
    }
}
