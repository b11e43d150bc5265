/*
 * Exposes order endpoints to the rest of the module as a data store keyed by endpoint name, backed
 * by the order-endpoint section of the remote API client. Each public method hands the matching
 * base-class operation a private delegate, and only those delegates talk to the API. On the way
 * out they turn models into DTOs, and on the way back they turn DTOs into models. The options,
 * notification client, auth manager, event aggregator and logger factory go straight to the base
 * class, so any caching or notification around these calls happens there.
 */
using System;
using Microsoft.Extensions.Logging;
using CyroRex.Portos.Notifications.Core;
using CyroRex.Data;
using Prism.Events;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CyroRex.mPOS.ApiClient;
using CyroRex.mPOS.Core.DTOs;
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Models.Queries;
using CyroRex.Portos.POS.Infrastructure.Services;

namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    internal sealed class OrderEndpointManager : DataStoreBase<OrderEndpoint>, IOrderEndpointManager
    {
        /// <summary>
        /// Taken once from the PortosClient in the constructor; every delegate below sends its
        /// request through it.
        /// </summary>
        private readonly OrderEndpointApiClient api;

        public OrderEndpointManager(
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
            // Checked here because apiClient is not passed to the base constructor, so a null
            // would otherwise fail only as a NullReferenceException on the next line.
            if(apiClient == null)
                throw new ArgumentNullException(nameof(apiClient));

            api = apiClient.OrderEndpoints;
        }

        public async Task<IReadOnlyList<OrderEndpoint>> GetAllAsync(OrderEndpointQuery query, CancellationToken cancellationToken)
        {
            // The base call yields a QueryResult; only its Items reach the caller, so anything
            // else the result carries is dropped here.
            var queryResult  = await GetAllAsync(query, GetAllAsyncDelegate, cancellationToken).ConfigureAwait(false);
            return queryResult.Items;
        }

        public Task<OrderEndpoint> GetAsync(string orderEndpointName, CancellationToken cancellationToken)
        {
            return GetByIdAsync(orderEndpointName, GetAsyncDelegate, cancellationToken);
        }

        public Task<OrderEndpoint> UpdateOrCreateAsync(OrderEndpoint orderEndpoint, CancellationToken cancellationToken)
        {
            return UpdateOrCreateAsync(orderEndpoint, UpdateOrCreateAsyncDelegate, cancellationToken);
        }

        public Task<OrderEndpoint> CreateAsync(OrderEndpoint orderEndpoint, CancellationToken cancellationToken)
        {
            return CreateAsync(orderEndpoint, CreateAsyncDelegate, cancellationToken);
        }

        public Task<OrderEndpoint> DeleteAsync(string orderEndpointName, CancellationToken cancellationToken)
        {
            return DeleteByIdAsync(orderEndpointName, DeleteAsyncDelegate, cancellationToken);
        }

        private async Task<CyroRex.Data.Querying.QueryResult<OrderEndpoint>> GetAllAsyncDelegate(OrderEndpointQuery query, CancellationToken cancellationToken)
        {
            var items = await api.GetAll(query, cancellationToken).ConfigureAwait(false);

            // Each DTO from the API is converted with ToModel, and the query is passed along so
            // the result is built for the same query the base class asked for.
            var queryResult = items.ToQueryResult<OrderEndpointDto, OrderEndpoint>(query, i => i.ToModel());
            return queryResult;
        }

        private async Task<OrderEndpoint> GetAsyncDelegate(string key, CancellationToken cancellationToken)
        {
            // The name given to GetAsync arrives here as the key for the API call.
            var item = await api.Get(key, cancellationToken).ConfigureAwait(false);
            
            // A null DTO maps to a null model instead of throwing, so a missing endpoint reaches
            // the caller as null.
            return item?.ToModel();
        }

        private async Task<OrderEndpoint> UpdateOrCreateAsyncDelegate(
            OrderEndpoint orderEndpoint,
            CancellationToken cancellationToken)
        {
            var dto = OrderEndpointDto.Create(orderEndpoint);
            // The key for the update is read from the model's Name, the same name key that
            // GetAsync and DeleteAsync take.
            var out_dto = await api.Update(orderEndpoint.Name,
                                           dto,
                                           cancellationToken).ConfigureAwait(false);

            var model = out_dto.ToModel();
            return model;
        }

        private async Task<OrderEndpoint> CreateAsyncDelegate(
            OrderEndpoint orderEndpoint,
            CancellationToken cancellationToken)
        {
            var dto = OrderEndpointDto.Create(orderEndpoint);
            // Unlike the update path no key is sent; the model returned is built from the DTO the
            // API sends back, not from the input model.
            var out_dto = await api.Create(dto,
                                           cancellationToken).ConfigureAwait(false);

            var model = out_dto.ToModel();
            return model;
        }

        private async Task<OrderEndpoint> DeleteAsyncDelegate(string key, CancellationToken cancellationToken)
        {
            var item = await api.Delete(key, cancellationToken).ConfigureAwait(false);

            // As in GetAsyncDelegate, a null DTO from the delete call becomes a null result.
            return item?.ToModel();
        }
    }
}
