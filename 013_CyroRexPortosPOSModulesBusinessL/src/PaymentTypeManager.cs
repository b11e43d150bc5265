/*
 * Loads payment types from the API client's payment-type endpoint and turns them into models,
 * using base-class plumbing for listing and lookup by id. Each public read goes through the
 * DataStoreBase GetAllAsync or GetByIdAsync, which receive this class's private delegates to
 * perform the actual API call. Category lookups build an active-only filter, take the first match
 * and fail when none exists.
 */
using Microsoft.Extensions.Logging;
using CyroRex.Data.Querying;
using CyroRex.mPOS.ApiClient;
using CyroRex.mPOS.Core.DTOs.Extensions;
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Models.Queries;
using CyroRex.NData.Extensions;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Resources.Messages;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    internal class PaymentTypeManager : DataStoreBase<PaymentType>, IPaymentTypeManager
    {
        private readonly PaymentTypeApiClient api;

        public PaymentTypeManager(
            NotificationDataStoreOptions options,
            PortosClient apiClient,
            IAuthManager authManager,
            IResourceNotificationClient notificationClient,
            IEventAggregator eventAggregator,
            ILoggerFactory loggerFactory)
            : base(options, notificationClient, authManager, eventAggregator, loggerFactory)
        {
            // Only the payment-type sub-client is kept, so a null client fails here at
            // construction rather than on the first query.
            this.api = (apiClient ?? throw new ArgumentNullException(nameof(apiClient))).PaymentTypes;
        }

        public async Task<IReadOnlyList<PaymentType>> GetAllAsync(PaymentTypeQuery query, CancellationToken cancellationToken)
        {
            // The base call returns a QueryResult, and only its Items are surfaced, so the total
            // count from the API is dropped for callers of this overload.
            return (await GetAllAsync(query, GetAllAsyncDelegate, cancellationToken).ConfigureAwait(false)).Items;
        }

        public Task<IReadOnlyList<PaymentType>> GetAllActiveAsync(CancellationToken cancellationToken)
        {
            var query = new PaymentTypeQuery();
            // Inactive types are excluded at the query level, so they never reach callers of this
            // method.
            query.Filter.IsActive.Equal(true);

            return GetAllAsync(query, cancellationToken);
        }

        public Task<PaymentType> GetAsync(Byte id, CancellationToken cancellationToken)
        {
            // The base store keys entries by string, so the byte id is formatted with the
            // invariant culture. GetAsyncDelegate parses it back the same way, for example 7
            // becomes "7" and then 7 again.
            return GetByIdAsync(id.ToString(CultureInfo.InvariantCulture), GetAsyncDelegate, cancellationToken);
        }

        public Task<PaymentType> GetCashAsync(CancellationToken cancellationToken)
        {
            return GetFirstPaymentTypeByCategoryAsync(PaymentTypeCategory.Cash, cancellationToken);
        }

        public Task<PaymentType> GetCreditCardAsync(CancellationToken cancellationToken)
        {
            return GetFirstPaymentTypeByCategoryAsync(PaymentTypeCategory.CreditCard, cancellationToken);
        }

        public async Task<PaymentType> GetFirstPaymentTypeByCategoryAsync(PaymentTypeCategory category, CancellationToken cancellationToken)
        {
            // Checked before the query is built, so a request that is already cancelled does no
            // work.
            cancellationToken.ThrowIfCancellationRequested();

            var query = new PaymentTypeQuery();
            query.Filter.IsActive.Equal(true);
            query.Filter.Category.Equal(category);

            var items = await GetAllAsync(query, cancellationToken).ConfigureAwait(false);

            // An empty result for the category is an error rather than a null return, so callers
            // may assume a value.
            if (items.Count == 0) {
                throw new InvalidOperationException(GeneralMessages.PaymentTypeNotFound);
            }

            // When several active types share the category, the first in the returned order wins,
            // and the caller gets the DeepClone result rather than the listed instance.
            return items[0].DeepClone();
        }

        private async Task<QueryResult<PaymentType>> GetAllAsyncDelegate(PaymentTypeQuery query, CancellationToken cancellationToken)
        {
            var dtos = await this.api.GetAll(query, cancellationToken).ConfigureAwait(false);

            // Materialised with ToArray so the result holds a fixed set of models, not a lazy
            // projection over the DTOs.
            var entities = dtos.Items.Select(i => i.ToModel()).ToArray();
            return new QueryResult<PaymentType>(query, entities, dtos.TotalCount);
        }

        private async Task<PaymentType> GetAsyncDelegate(string key, CancellationToken cancellationToken)
        {
            // The key is parsed strictly as a byte, so a key outside 0 to 255 or one that is not
            // numeric throws here.
            var id = byte.Parse(key, CultureInfo.InvariantCulture);

            var dto = await this.api.Get(id, cancellationToken).ConfigureAwait(false);
            return dto.ToModel();
        }
    }
}
