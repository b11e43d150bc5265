/*
 * Gives the POS access to fiscal devices: it lists and fetches them through the inherited data
 * store, and passes drawer, cash-transfer, printing and report commands to the fiscal API client
 * taken from PortosClient.Fiscals. Reads go through the base-class GetAllAsync and GetByIdAsync
 * helpers, with private loaders that call the API and map DTOs to models. Cash transfers and daily
 * sales reports raise events only after the call returns, so subscribers see completed results
 * only and a failed call raises nothing.
 */
using Microsoft.Extensions.Logging;
using CyroRex.Data.Querying;
using CyroRex.mPOS.ApiClient;
using CyroRex.mPOS.Core.DTOs;
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Models.Queries;
using CyroRex.NData;
using CyroRex.NData.Extensions;
using CyroRex.Portos.API.Core.DTOs.Queries;
using CyroRex.Portos.POS.Infrastructure.Extensions;
using CyroRex.Portos.POS.Infrastructure.Services;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    /// <summary>
    /// Reads pass through the DataStoreBase helpers, while print, drawer and transfer commands go
    /// straight to the API without touching the store.
    /// </summary>
    internal sealed class FiscalManager : DataStoreBase<Fiscal>, IFiscalManager
    {
        /// <summary>
        /// Fiscal endpoint group of the PortosClient; every command and both private loaders call
        /// through it.
        /// </summary>
        private readonly FiscalApiClient api;
        private readonly IAuthManager authManager;
        private readonly IDailySalesReportManager dailySalesReportManager;

        public event EventHandler<DailySalesReportCreatedEventArgs> DailySalesReportCreated;
        public event EventHandler<DailySalesReportUpdatedEventArgs> DailySalesReportUpdated;

        public FiscalManager(NotificationDataStoreOptions options, PortosClient apiClient, IAuthManager authManager,
            IDailySalesReportManager dailySalesReportManager,
            IResourceNotificationClient notificationClient, Prism.Events.IEventAggregator eventAggregator,
            ILoggerFactory loggerFactory)
            : base(options, notificationClient, authManager, eventAggregator, loggerFactory)
        {
            // Checked here because only the Fiscals member is kept; the other arguments go to the
            // base constructor or are stored as given.
            if (apiClient == null) throw new ArgumentNullException(nameof(apiClient));

            this.api = apiClient.Fiscals;
            this.authManager = authManager;
            this.dailySalesReportManager = dailySalesReportManager;
        }

        /// <summary>
        /// A new FiscalQuery adds no filter, unlike GetAllActive.
        /// </summary>
        public Task<Fiscal[]> GetAll(CancellationToken cancellationToken)
            => GetAll(new FiscalQuery(), cancellationToken);

        /// <summary>
        /// Hands the private GetAllAsync loader to the base GetAllAsync and flattens the returned
        /// Items into an array, so the TotalCount of the query result is dropped.
        /// </summary>
        private async Task<Fiscal[]> GetAll(FiscalQuery query, CancellationToken cancellationToken)
            => (await GetAllAsync(query, GetAllAsync, cancellationToken).ConfigureAwait(false)).Items.ToArray();

        public async Task<Fiscal[]> GetAllActive(CancellationToken cancellationToken)
        {
            // Checked before the query is built, so a cancelled caller does no work.
            cancellationToken.ThrowIfCancellationRequested();

            var query = new FiscalQuery();
            // Keeps only fiscals whose IsActive equals true; after that the path is the same as
            // GetAll.
            query.Filter.IsActive.Equal(true);

            return await GetAll(query, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// The fiscal name serves as the id, and GetAsync is the loader; it yields null when the
        /// API returns no DTO.
        /// </summary>
        public Task<Fiscal> Get(string fiscalName, CancellationToken cancellationToken)
            => GetByIdAsync(fiscalName, GetAsync, cancellationToken);

        public async Task<Fiscal> GetDefaultFiscal(CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // The name comes from the signed-in user's identity, so the result depends on which
            // user authManager reports.
            var name = authManager.User.Identity.GetDefaultFiscalName();
            return await Get(name, cancellationToken).ConfigureAwait(false);
        }

        public Task OpenDrawer(string fiscalName, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            return api.OpenDrawer(fiscalName, cancellationToken);
        }

        public async Task<DailySalesReport> DoCashTransfer(string fiscalName, CashTransfer cashTransfer, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // The DTO from the API is mapped to the model; the Updated event below fires only if
            // this call completes without throwing.
            var result = (await api.CreateCashTransfer(fiscalName, cashTransfer, cancellationToken).ConfigureAwait(false)).ToModel();
            RaiseDailySalesReportUpdated(new DailySalesReportUpdatedEventArgs(result));
            return result;
        }

        public Task PrintRecordCopy(string fiscalName, RecordCopyContext context, CancellationToken cancellationToken)
        {
            // A null context is rejected before cancellation is checked, so it throws
            // ArgumentNullException even when the token is already cancelled.
            if (context == null) throw new ArgumentNullException(nameof(context));
            cancellationToken.ThrowIfCancellationRequested();

            return api.PrintRecordCopy(fiscalName, context, cancellationToken);
        }

        public Task PrintLastRecordCopy(string fiscalName, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            return api.PrintLastRecordCopy(fiscalName, cancellationToken);
        }

        public Task PrintOverviewSalesReport(string fiscalName, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            return api.PrintOverviewSalesReport(fiscalName, cancellationToken);
        }

        public Task PrintSummaryIntervalSalesReport(string fiscalName, IntervalSalesReportContext context, CancellationToken cancellationToken)
        {
            if (context == null) throw new ArgumentNullException(nameof(context));
            cancellationToken.ThrowIfCancellationRequested();

            return api.PrintSummaryIntervalSalesReport(fiscalName, context, cancellationToken);
        }

        public Task PrintDetailedIntervalSalesReport(string fiscalName, IntervalSalesReportContext context, CancellationToken cancellationToken)
        {
            if (context == null) throw new ArgumentNullException(nameof(context));
            cancellationToken.ThrowIfCancellationRequested();

            return api.PrintDetailedIntervalSalesReport(fiscalName, context, cancellationToken);
        }

        public async Task<DailySalesReport> PerformDailySalesReport(string fiscalName, CancellationToken cancellationToken)
        {
            // The work is delegated to the daily sales report manager; this method makes no
            // cancellation check of its own and only adds the Created event once a report comes
            // back.
            var result = await this.dailySalesReportManager.PerformDailySalesReportAsync(fiscalName, cancellationToken).ConfigureAwait(false);
            RaiseDailySalesReportCreated(new DailySalesReportCreatedEventArgs(result));
            return result;
        }

        public Task PrintDailySalesReportCopy(string fiscalName, DailySalesReportCopyContext context, CancellationToken cancellationToken)
        {
            if (context == null) throw new ArgumentNullException(nameof(context));
            cancellationToken.ThrowIfCancellationRequested();

            return api.PrintDailySalesReportCopy(fiscalName, context, cancellationToken);
        }

        public Task PrintLastDailySalesReportCopy(string fiscalName, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            return api.PrintLastDailySalesReportCopy(fiscalName, cancellationToken);
        }

        public Task PrintNonfiscalRecord(string fiscalName, NonfiscalRecordContext nonfiscalRecord, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            return api.PrintNonfiscalRecord(fiscalName, nonfiscalRecord, cancellationToken);
        }

        /// <summary>
        /// The null-conditional invoke means nothing happens when there are no subscribers.
        /// </summary>
        private void RaiseDailySalesReportCreated(DailySalesReportCreatedEventArgs args)
            => DailySalesReportCreated?.Invoke(this, args);

        private void RaiseDailySalesReportUpdated(DailySalesReportUpdatedEventArgs args)
            => DailySalesReportUpdated?.Invoke(this, args);

        private async Task<QueryResult<Fiscal>> GetAllAsync(FiscalQuery query, CancellationToken cancellationToken)
        {
            // One API call per query; each item is mapped to a model, and the server's TotalCount
            // is kept alongside the query in the result.
            QueryResultDto<FiscalDto> result = await api.GetAll(query, cancellationToken).ConfigureAwait(false);
            var fiscals = result.Items.Select(i => i.ToModel()).ToArray();
            return new QueryResult<Fiscal>(query, fiscals, result.TotalCount);
        }

        private async Task<Fiscal?> GetAsync(string fiscalName, CancellationToken cancellationToken)
        {
            // A null DTO becomes a null Fiscal through the null-conditional ToModel.
            var dto = await api.Get(fiscalName, cancellationToken).ConfigureAwait(false);
            return dto?.ToModel();
        }
    }
}
