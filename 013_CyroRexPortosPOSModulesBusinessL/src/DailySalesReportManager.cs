/*
 * Reads daily sales reports and triggers new ones at a fiscal device. Queries and lookups by id go
 * through DataStoreBase with delegates that call the daily-sales-report endpoint. Performing a
 * report goes straight to the fiscal endpoint, then feeds the result into the store and announces
 * it as created. Finding the current report is a filtered GetAllAsync call whose result collection
 * picks the report to return.
 */
using Microsoft.Extensions.Logging;
using CyroRex.mPOS.ApiClient;
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Models.Queries;
using CyroRex.Portos.POS.Infrastructure.Services;
using Prism.Events;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    internal class DailySalesReportManager
        : DataStoreBase<DailySalesReport>, IDailySalesReportManager, INotifyDataStoreService
    {
        private readonly DailySalesReportApiClient api;
        /// <summary>
        /// Second endpoint, used only by PerformDailySalesReportAsync.
        /// </summary>
        private readonly FiscalApiClient fiscalApi;

        public DailySalesReportManager(NotificationDataStoreOptions options, PortosClient apiClient, IResourceNotificationClient notificationClient, IAuthManager authManager, IEventAggregator eventAggregator, ILoggerFactory loggerFactory)
            : base(options, notificationClient, authManager, eventAggregator, loggerFactory)
        {
            if (apiClient == null)
                throw new ArgumentNullException(nameof(apiClient));

            this.api = apiClient.DailySalesReports;
            this.fiscalApi = apiClient.Fiscals;
        }

        /// <inheritdoc />
        public async Task<DailySalesReportsCollection> GetAllAsync(DailySalesReportQuery query, System.Threading.CancellationToken cancellationToken)
        {
            var qr = await base
                .GetAllAsync(query, GetAllAsyncDelegate, cancellationToken)
                .ConfigureAwait(false);
            // Items are copied into a list to build the DailySalesReportsCollection; the total
            // count is not kept.
            return new DailySalesReportsCollection(qr.Items.ToList());
        }

        private async Task<Data.Querying.QueryResult<DailySalesReport>> GetAllAsyncDelegate(DailySalesReportQuery query, System.Threading.CancellationToken cancellationToken)
        {
            var qdto = await api.GetAll(query, cancellationToken).ConfigureAwait(false);
            return qdto.ToQueryResult(query, i => i.ToModel());
        }

        public Task<DailySalesReport> GetAsync(string id, System.Threading.CancellationToken cancellationToken)
        => base.GetByIdAsync(id, GetAsyncDelegate, cancellationToken);

        private async Task<DailySalesReport> GetAsyncDelegate(string key, System.Threading.CancellationToken cancellationToken)
        {
            var dto = await api.Get(key, cancellationToken).ConfigureAwait(false);
            return dto?.ToModel();
        }

        public async Task<DailySalesReport> GetCurrentDailySalesReportOrDefaultAsync(string fiscalName, System.Threading.CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            var query = new DailySalesReportQuery();
            query.Filter.FiscalName.Equal(fiscalName);
            // Limits the query to reports of this fiscal device that are not closed.
            query.Filter.IsClosed.Value = false;

            var reports = await GetAllAsync(query, cancellationToken).ConfigureAwait(false);
            // The choice among matching open reports is left to the collection.
            return reports.GetNewestOpenedDailySalesReportOrDefault();
        }

        public async Task<DailySalesReport> PerformDailySalesReportAsync(string fiscalName, System.Threading.CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // This call bypasses the base-class wrappers, so the store is updated by hand below.
            var dsrDto = await fiscalApi.DoDailySalesReport(fiscalName, cancellationToken).ConfigureAwait(false);
            var report = dsrDto.ToModel();
            // The new report is put into the store before RaiseChanged announces it with the
            // Create action.
            SetModel(report);

            RaiseChanged(DataStoreChangeAction.Create, report);

            return report;
        }
    }
}
