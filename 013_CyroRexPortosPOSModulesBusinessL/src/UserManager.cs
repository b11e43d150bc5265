/*
 * Provides user profiles through the data store base, with the user API client as the remote
 * source. Both public reads build a query, one unfiltered and one limited to active profiles, let
 * the base class answer it through GetAllAsyncDelegate, and return only the items. The delegate
 * maps each dto to a model and keeps the server's total count.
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
using CyroRex.Portos.API.Core.DTOs.Queries;
using CyroRex.Data.Querying;
using UserProfileDto = CyroRex.mPOS.Core.DTOs.UserProfileDto;
using Microsoft.Extensions.Logging;
using CyroRex.NData.Extensions;

namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    internal sealed class UserManager : DataStoreBase<UserProfile>, IUserManager, INotifyDataStoreService
    {
        private readonly UserApiClient api;



        public UserManager(NotificationDataStoreOptions options, IAuthManager authManager, PortosClient apiClient, IEventAggregator eventAggregator, IResourceNotificationClient notificationClient, ILoggerFactory loggerFactory)
            : base(options, notificationClient, authManager, eventAggregator, loggerFactory)
        {
            // The client is required; only its Users sub-client is kept.
            if (apiClient is null) throw new ArgumentNullException(nameof(apiClient));

            api = apiClient.Users;
        }



        public async Task<IReadOnlyList<UserProfile>> GetAllAsync(CancellationToken cancellationToken)
        {
            var query = new UserProfileQuery();

            var result = await GetAllAsync(query, GetAllAsyncDelegate, cancellationToken)
                .ConfigureAwait(false);

            return result.Items;
        }

        public async Task<IReadOnlyList<UserProfile>> GetAllActiveAsync(CancellationToken cancellationToken)
        {
            var query = new UserProfileQuery();
            // Only profiles whose IsActive equals true match this query.
            query.Filter
                .IsActive.Equal(true);

            // The base class may answer from its query cache or call GetAllAsyncDelegate.
            var result = await GetAllAsync(query, GetAllAsyncDelegate, cancellationToken)
                .ConfigureAwait(false);

            return result.Items;
        }

        private async Task<QueryResult<UserProfile>> GetAllAsyncDelegate(UserProfileQuery query, CancellationToken cancellationToken)
        {
            var dtoQueryResult = await api.GetAll(query, cancellationToken).ConfigureAwait(false);
            var items = dtoQueryResult.Items
                .Select(i => i.ToModel())
                .ToArray();
            // The server's total count is kept rather than the number of mapped items, so the two
            // can differ.
            var result = new QueryResult<UserProfile>(query, items, dtoQueryResult.TotalCount);

            return result;
        }
    }
}
