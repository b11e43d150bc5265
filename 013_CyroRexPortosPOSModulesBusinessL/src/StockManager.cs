/*
 * Lists stocks from the API through the base data store, with an optional query. Both overloads
 * share one delegate that calls the stocks endpoint and converts the DTO page into a QueryResult
 * of models. There is no lookup by id.
 */
using Microsoft.Extensions.Logging;
using CyroRex.Data.Querying;
using CyroRex.mPOS.ApiClient;
using CyroRex.mPOS.Core.DTOs.Extensions;
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Models.Queries;
using CyroRex.Portos.POS.Infrastructure.Services;
using Prism.Events;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    internal sealed class StockManager : DataStoreBase<Stock>, IStockManager
    {
        private readonly StockApiClient api;

        public StockManager(
            NotificationDataStoreOptions options,
            PortosClient apiClient,
            IAuthManager authManager,
            IEventAggregator eventAggregator,
            IResourceNotificationClient notificationClient,
            ILoggerFactory loggerFactory)
            : base(options, notificationClient, authManager, eventAggregator, loggerFactory)
        {
            // Only the stocks sub-client is kept, and a null client throws at construction.
            this.api = (apiClient ?? throw new ArgumentNullException(nameof(apiClient))).Stocks;
        }

        public Task<QueryResult<Stock>> GetAllAsync(StockQuery query, CancellationToken cancellationToken)
        {
            return GetAllAsync(query, GetAllAsyncDelegate, cancellationToken);
        }

        public Task<QueryResult<Stock>> GetAllAsync(CancellationToken cancellationToken)
        {
            // A fresh StockQuery with no filters set is passed, and it goes through the same base
            // path as the filtered overload.
            return GetAllAsync(new StockQuery(), GetAllAsyncDelegate, cancellationToken);
        }

        private async Task<QueryResult<Stock>> GetAllAsyncDelegate(StockQuery query, CancellationToken cancellationToken)
        {
            var dtos = await this.api.GetAll(query, cancellationToken).ConfigureAwait(false);
            // ToQueryResult applies ToModel to each DTO and ties the result to the query that
            // produced it.
            return dtos.ToQueryResult(query, i => i.ToModel());
        }
    }
}
