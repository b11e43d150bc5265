/*
 * Reads roles from the API for the base data store, either as a filtered list or singly by role
 * name. The name is passed as the store's string key, and the private delegates do the API calls
 * and the DTO-to-model mapping.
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
    internal sealed class RoleManager : DataStoreBase<Role>, IRoleManager
    {
        private readonly RoleApiClient api;

        public RoleManager(
            NotificationDataStoreOptions options,
            PortosClient apiClient,
            IAuthManager authManager,
            IEventAggregator eventAggregator,
            IResourceNotificationClient notificationClient,
            ILoggerFactory loggerFactory)
            : base(options, notificationClient, authManager, eventAggregator, loggerFactory)
        {
            // Only the roles sub-client is kept, and a null client throws at construction.
            this.api = (apiClient ?? throw new ArgumentNullException(nameof(apiClient))).Roles;
        }

        public Task<QueryResult<Role>> GetAllAsync(RoleQuery query, CancellationToken cancellationToken)
        {
            return GetAllAsync(query, GetAllAsyncDelegate, cancellationToken);
        }

        private async Task<QueryResult<Role>> GetAllAsyncDelegate(RoleQuery query, CancellationToken cancellationToken)
        {
            var dtos = await this.api.GetAll(query, cancellationToken).ConfigureAwait(false);
            return dtos.ToQueryResult(query, i => i.ToModel());
        }

        public Task<Role> GetAsync(string roleName, CancellationToken cancellationToken)
        {
            // The role name itself is the store key, so no conversion is needed, unlike the byte
            // id used for payment types.
            return GetByIdAsync(roleName, GetAsyncDelegate, cancellationToken);
        }

        private async Task<Role> GetAsyncDelegate(string key, CancellationToken cancellationToken)
        {
            var dto = await this.api.Get(key, cancellationToken).ConfigureAwait(false);
            // A null DTO from the API gives a null Role rather than an exception.
            return dto?.ToModel();
        }
    }
}
