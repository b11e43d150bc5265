/*
 * Serves currency records by pairing each public operation with a private delegate that calls the
 * currency endpoint of the API client and maps DTOs to Currency models. The public method hands
 * that delegate to the matching DataStoreBase operation instead of calling the API itself. Labels
 * act as keys for lookup and delete. GetDomesticAsync builds on GetAllAsync with a domestic filter
 * and demands exactly one match. Create and create-or-update both convert the model to a
 * CurrencyDto first, and the create-or-update delegate always sends it through the API's Update
 * under the model's own id.
 */
using Microsoft.Extensions.Logging;
using CyroRex.mPOS.ApiClient;
using CyroRex.mPOS.Core.DTOs;
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Models.Queries;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Resources;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    internal class CurrencyManager
        : DataStoreBase<Currency>, ICurrencyManager
    {
        /// <summary>
        /// Currency endpoint taken once from the shared PortosClient; every delegate below calls
        /// through it.
        /// </summary>
        private readonly CurrencyApiClient api;

        public CurrencyManager(
            NotificationDataStoreOptions options,
            PortosClient apiClient,
            IAuthManager authManager,
            IResourceNotificationClient notificationClient,
            IEventAggregator eventAggregator,
            ILoggerFactory loggerFactory)
            : base(options, notificationClient, authManager, eventAggregator, loggerFactory)
        {
            // The base constructor never receives apiClient, so this check is what stops a null
            // client before the next line dereferences it.
            if (apiClient == null)
                throw new ArgumentNullException(nameof(apiClient));

            this.api = apiClient.Currencies;
        }

        /// <inheritdoc />
        public async Task<IReadOnlyList<Currency>> GetAllAsync(CurrencyQuery query, System.Threading.CancellationToken cancellationToken)
        {
            // Only Items is returned, so any total count carried by the query result is dropped
            // here.
            var qr = await base
                .GetAllAsync(query, GetAllAsyncDelegate, cancellationToken)
                .ConfigureAwait(false);
            return qr.Items;
        }

        private async Task<Data.Querying.QueryResult<Currency>> GetAllAsyncDelegate(CurrencyQuery query, System.Threading.CancellationToken cancellationToken)
        {
            var qdto = await api.GetAll(query, cancellationToken).ConfigureAwait(false);
            // The query is passed along with a mapping that turns each DTO into a model.
            return qdto.ToQueryResult(query, i => i.ToModel());
        }

        public Task<Currency> GetByLabelAsync(string label, System.Threading.CancellationToken cancellationToken)
         => base.GetByIdAsync(label, GetByLabelAsyncDelegate, cancellationToken);

        private async Task<Currency> GetByLabelAsyncDelegate(string key, System.Threading.CancellationToken cancellationToken)
        {
            var dto = await api.Get(key, cancellationToken).ConfigureAwait(false);
            // A missing label gives a null DTO and so a null result rather than an exception;
            // callers must handle null.
            return dto?.ToModel();
        }

        public async Task<Currency> GetDomesticAsync(System.Threading.CancellationToken cancellationToken)
        {
            // Cancellation is checked before the query is built or any request is made.
            cancellationToken.ThrowIfCancellationRequested();

            var query = new CurrencyQuery();
            query.Filter.IsDomestic.Equal(true);
            var collection = await GetAllAsync(query, cancellationToken).ConfigureAwait(false);
            // Example: with no currency marked domestic the count is 0, with two it is 2, and
            // either way InvalidOperationException is thrown; only a single match is returned.
            if (collection.Count != 1)
                throw new InvalidOperationException("Nepodarilo sa určiť peňažnú menu označenú ako domácu.");
            return collection[0];
        }


        public Task<Currency> CreateAsync(Currency currency, System.Threading.CancellationToken cancellationToken)
            => base.CreateAsync(currency, CreateAsyncDelegate, cancellationToken);

        private async Task<Currency> CreateAsyncDelegate(Currency model, System.Threading.CancellationToken cancellationToken)
        {
            var dto = CurrencyDto.Create(model);
            var createdDto = await api.Create(dto, cancellationToken).ConfigureAwait(false);
            return createdDto.ToModel();
        }

        public Task<Currency> CreateOrUpdateAsync(Currency currency, System.Threading.CancellationToken cancellationToken)
        => base.UpdateOrCreateAsync(currency, UpdateOrCreateAsyncDelegate, cancellationToken);

        private async Task<Currency> UpdateOrCreateAsyncDelegate(Currency model, System.Threading.CancellationToken cancellationToken)
        {
            if (model == null)
                throw new ArgumentNullException(nameof(model));

            // The key sent to Update is whatever GetId returns for this model, so the model must
            // already carry its label.
            var id = model.GetId();
            var dto = CurrencyDto.Create(model);
            var savedDto = await api.Update(id, dto, cancellationToken).ConfigureAwait(false);
            return savedDto.ToModel();
        }

        public Task<Currency> DeleteAsync(string label, System.Threading.CancellationToken cancellationToken)
        => base.DeleteByIdAsync(label, DeleteAsyncDelegate, cancellationToken);

        private async Task<Currency> DeleteAsyncDelegate(string key, System.Threading.CancellationToken cancellationToken)
        {
            var dto = await api.Delete(key, cancellationToken).ConfigureAwait(false);
            // Null DTO from the delete call becomes a null model rather than an error.
            return dto?.ToModel();
        }
    }
}
