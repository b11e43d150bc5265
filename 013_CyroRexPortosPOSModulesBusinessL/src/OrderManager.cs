/*
 * Provides cached access to orders through the order section of the remote API client, plus two
 * operations that change orders on the server. Listing goes through the base class's GetAllAsync
 * with a delegate that fetches DTOs and turns them into a query result of models. ProcessAsync and
 * SetOrderStatusAsync call the API directly instead. They store the returned models in
 * Caching.Model, clear the cached query and count results, and return deep clones.
 */
using System;
using Microsoft.Extensions.Logging;
using CyroRex.Portos.Notifications.Core;
using CyroRex.Data;
using Prism.Events;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyroRex.mPOS.ApiClient;
using CyroRex.mPOS.Core.DTOs;
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Models.Queries;
using CyroRex.Portos.POS.Infrastructure.Services;

namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    internal class OrderManager : DataStoreBase<Order>, IOrderManager
    {
        private readonly OrderApiClient api;

        public OrderManager(
                NotificationDataStoreOptions options,
                PortosClient apiClient,
                IResourceNotificationClient notificationClient,
                IAuthManager authManager,
                IEventAggregator eventAggregator,
                ILoggerFactory loggerFactory)
            : base(options,
                   notificationClient,
                   authManager,
                   eventAggregator,
                   loggerFactory)
        {
            if(apiClient == null)
                throw new ArgumentNullException(nameof(apiClient));

            api = apiClient.Orders;
        }

        public async Task<IReadOnlyList<Order>> GetAllAsync(OrderQuery query, CancellationToken cancellationToken)
        {
            var queryResult = await GetAllAsync(query, GetAllDelegateAsync, cancellationToken).ConfigureAwait(false);
            return queryResult.Items;
        }

        private async Task<CyroRex.Data.Querying.QueryResult<Order>> GetAllDelegateAsync(OrderQuery query, CancellationToken cancellationToken)
        {
            var items = await api.GetAll(query, cancellationToken).ConfigureAwait(false);

            // Each DTO is converted with ToModel, and the query is passed along so the result
            // matches the query the base class requested.
            var queryResult = items.ToQueryResult<OrderDto, Order>(query, i => i.ToModel());
            return queryResult;
        }

        public async Task<IReadOnlyList<Order>> ProcessAsync(ProcessOrdersContext context, CancellationToken cancellationToken)
        {
            // Checked before the request, so a token that is already cancelled makes no API call
            // and leaves the cache untouched.
            cancellationToken.ThrowIfCancellationRequested();

            var dtos = await api.Process(context, cancellationToken).ConfigureAwait(false);
            var items = dtos.Select(i => i.ToModel()).ToList();
            // Processed orders can change what a cached list or count would contain, so both are
            // cleared rather than patched, after the new models are stored.
            Caching.Model.Set(items);
            Caching.QueryResult.Clear();
            Caching.QueryCountResult.Clear();

            // Clones are returned so callers editing the results do not alter the instances just
            // put in Caching.Model.
            return items.Select(i => i.DeepClone()).ToList();
        }

        public async Task<Order> SetOrderStatusAsync(string orderId, OrderStatus orderStatus, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // Only the status goes into the context object; the order id travels as a separate
            // argument to SetStatus.
            var orderStatusContext = new OrderStatusContext { Status = orderStatus };
            var dto = await api.SetStatus(orderId, orderStatusContext, cancellationToken).ConfigureAwait(false);
            var item = dto.ToModel();
            // Same cache steps as ProcessAsync for a single order: store it, then clear cached
            // query and count results.
            Caching.Model.Set(item);
            Caching.QueryResult.Clear();
            Caching.QueryCountResult.Clear();

            return item.DeepClone();
        }
    }
}
