/*
 * Async access to daily sales reports: query them, get one by id, get the current report for a
 * fiscal name or a default, or perform a new report. Change notifications come from the inherited
 * INotifyDataStoreService.
 */
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Models.Queries;
using System.Threading;
using System.Threading.Tasks;

namespace CyroRex.Portos.POS.Infrastructure.Services
{
    public interface IDailySalesReportManager : INotifyDataStoreService
    {
        Task<DailySalesReportsCollection> GetAllAsync(DailySalesReportQuery query, CancellationToken token);
        Task<DailySalesReport> GetAsync(string id, CancellationToken token);
        Task<DailySalesReport> GetCurrentDailySalesReportOrDefaultAsync(string fiscalName, CancellationToken token);
        Task<DailySalesReport> PerformDailySalesReportAsync(string fiscalName, CancellationToken cancellationToken);
    }
}
