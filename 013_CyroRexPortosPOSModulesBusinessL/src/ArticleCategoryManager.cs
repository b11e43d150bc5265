/*
 * Serves the full list of article categories through the caching data-store base. GetAllAsync
 * builds a query and passes it to the base, which looks it up in the query-result cache. Only on a
 * miss does the base call GetAllAsyncDelegate, which fetches every category from the API client
 * and maps each DTO to a model. The caller receives the Items of the result the base returns.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using CyroRex.Data.Querying;
using CyroRex.mPOS.ApiClient;
using CyroRex.mPOS.Core.DTOs;
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Models.Queries;
using CyroRex.NData;
using CyroRex.Portos.POS.Infrastructure.Services;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    internal class ArticleCategoryManager : DataStoreBase<ArticleCategory>, IArticleCategoryManager
    {
        private readonly ArticleCategoryApiClient api;

        public ArticleCategoryManager(
            NotificationDataStoreOptions options,
            PortosClient apiClient,
            IAuthManager authManager,
            IResourceNotificationClient notificationClient,
            IEventAggregator eventAggregator,
            ILoggerFactory loggerFactory) : base(options, notificationClient, authManager, eventAggregator, loggerFactory)
        {
            // The constructor keeps only the article-category endpoint of the client. A null
            // client throws ArgumentNullException here, after the base constructor has already
            // run.
            api = (apiClient ?? throw new ArgumentNullException(nameof(apiClient))).ArticleCategories;
        }

        public async Task<IReadOnlyList<ArticleCategory>> GetAllAsync(CancellationToken cancellationToken)
        {
            var query = new ArticleCategoryQuery();
            var queryResult = await GetAllAsync(query, GetAllAsyncDelegate, cancellationToken).ConfigureAwait(false);
            return queryResult.Items;
        }

        private async Task<QueryResult<ArticleCategory>> GetAllAsyncDelegate(ArticleCategoryQuery query, CancellationToken cancellationToken)
        {
            // The API call takes no query, so it does not filter what is fetched; the query object
            // only travels along into the QueryResult.
            var queryResultDto = await api.GetAll(cancellationToken).ConfigureAwait(false);
            return queryResultDto.ToQueryResult(query, i => i.ToModel());
        }
    }
}
