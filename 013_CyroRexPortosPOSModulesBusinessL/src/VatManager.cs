/*
 * Provides the VAT list through the data store base, with the VAT API client as the remote source.
 * GetAllAsync runs an unfiltered query through the base class, which calls GetAllAsyncDelegate
 * when it needs the server, and returns the items as an array.
 */
using CyroRex.mPOS.ApiClient;
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Models.Queries;
using CyroRex.Portos.POS.Infrastructure.Services;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyroRex.Data.Querying;
using Microsoft.Extensions.Logging;

namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    internal class VatManager : DataStoreBase<Vat>, IVatManager
    {
        private readonly VatApiClient api;



        public VatManager(NotificationDataStoreOptions options, PortosClient apiClient, IAuthManager authManager, IResourceNotificationClient notificationClient, IEventAggregator eventAggregator, ILoggerFactory loggerFactory)
            : base(options, notificationClient, authManager, eventAggregator, loggerFactory)
        {
            // The client is required; only its Vats sub-client is kept.
            if (apiClient is null) throw new ArgumentNullException(nameof(apiClient));

            api = apiClient.Vats;
        }



        public async Task<IReadOnlyList<Vat>> GetAllAsync(CancellationToken cancellationToken)
        {
            var query = new VatQuery();
            var result = await GetAllAsync(query, GetAllAsyncDelegate, cancellationToken)
                .ConfigureAwait(false);

            // ToArray gives the caller its own array rather than the result's item list.
            return result.Items.ToArray();
        }



        private async Task<QueryResult<Vat>> GetAllAsyncDelegate(VatQuery query, CancellationToken cancellationToken)
        {
            var queryResultDto = await api.GetAll(query, cancellationToken).ConfigureAwait(false);

            // Converts the dto page to a query result of models tied to the original query.
            return queryResultDto.ToQueryResult(query, i => i.ToModel());
        }
    }
}
