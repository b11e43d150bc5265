/*
 * Provides customer records keyed by customer card id, in the same shape as the other managers:
 * each public method passes a private delegate to a DataStoreBase operation, and the delegate
 * calls the customers endpoint and maps DTOs to Customer models. Listing builds the QueryResult
 * directly from the DTO items and the server's total count. Create and CreateOrUpdateAsync both
 * build a CustomerDto, and the latter always sends it to the API's Update under the model's id.
 */
using Microsoft.Extensions.Logging;
using CyroRex.mPOS.ApiClient;
using CyroRex.mPOS.Core.DTOs;
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Models.Queries;
using CyroRex.Portos.POS.Infrastructure.Services;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    internal class CustomerManager
        : DataStoreBase<Customer>, ICustomerManager
    {
        /// <summary>
        /// Customers endpoint taken from PortosClient at construction and used by every delegate.
        /// </summary>
        private readonly CustomerApiClient api;

        public CustomerManager(
            NotificationDataStoreOptions options,
            PortosClient apiClient,
            IAuthManager authManager,
            IResourceNotificationClient notificationClient,
            IEventAggregator eventAggregator,
            ILoggerFactory loggerFactory)
                : base(options, notificationClient, authManager, eventAggregator, loggerFactory)
        {
            if (apiClient is null)
                throw new ArgumentNullException(nameof(apiClient));

            api = apiClient.Customers;
        }

        public async Task<IReadOnlyList<Customer>> GetAllAsync(CustomerQuery query, System.Threading.CancellationToken cancellationToken)
        {
            var qr = await base
                .GetAllAsync(query, GetAllAsyncDelegate, cancellationToken)
                .ConfigureAwait(false);
            // Only the items reach the caller; the total count stays inside the query result.
            return qr.Items;
        }

        private async Task<Data.Querying.QueryResult<Customer>> GetAllAsyncDelegate(CustomerQuery query, System.Threading.CancellationToken cancellationToken)
        {
            var qdto = await api.GetAll(query, cancellationToken).ConfigureAwait(false);
            // Items are mapped eagerly with ToArray; a response with five DTOs and TotalCount 40
            // yields a result of five customers and a total of 40.
            var items = qdto.Items.Select(i => i.ToModel()).ToArray();
            return new Data.Querying.QueryResult<Customer>(query, items, qdto.TotalCount);
        }


        public Task<Customer> GetAsync(string customerCardId, System.Threading.CancellationToken cancellationToken)
            => base.GetByIdAsync(customerCardId, GetByIdDelegate, cancellationToken);

        private async Task<Customer> GetByIdDelegate(string key, System.Threading.CancellationToken cancellationToken)
        {
            // A missing customer arrives as a null DTO and becomes a null model rather than an
            // error.
            var dto = await api.Get(key, cancellationToken: cancellationToken).ConfigureAwait(false);
            return dto?.ToModel();
        }


        public Task<Customer> Create(Customer customer, System.Threading.CancellationToken cancellationToken)
         => base.CreateAsync(customer, CreateAsyncDelegate, cancellationToken);

        private async Task<Customer> CreateAsyncDelegate(Customer model, System.Threading.CancellationToken cancellationToken)
        {
            var dto = CustomerDto.Create(model);

            var savedDto = await api.Create(dto, cancellationToken).ConfigureAwait(false);
            return savedDto.ToModel();
        }


        public Task<Customer> CreateOrUpdateAsync(Customer customer, System.Threading.CancellationToken cancellationToken)
            => base.UpdateOrCreateAsync(customer, UpdateOrCreateAsyncDelegate, cancellationToken);

        private async Task<Customer> UpdateOrCreateAsyncDelegate(Customer model, System.Threading.CancellationToken cancellationToken)
        {
            // The key sent to Update is whatever GetId returns for this model, so the card id must
            // already be on the model.
            var id = model.GetId();
            var dto = CustomerDto.Create(model);

            var savedDto = await api.Update(id, dto, cancellationToken).ConfigureAwait(false);
            return savedDto.ToModel();
        }

        public Task<Customer> Delete(string customerCardId, System.Threading.CancellationToken cancellationToken)
        => base.DeleteByIdAsync(customerCardId, DeleteAsyncDelegate, cancellationToken);

        private async Task<Customer> DeleteAsyncDelegate(string key, System.Threading.CancellationToken cancellationToken)
        {
            var dto = await api.Delete(key, cancellationToken).ConfigureAwait(false);
            // Null DTO from the delete call is passed on as null instead of being mapped.
            return dto?.ToModel();
        }
    }
}
