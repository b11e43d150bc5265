/*
 * Manages zones through the data store base, with the zone API client doing the remote work. Each
 * public method passes a private delegate to the matching base method for get all, get by name,
 * create, update-or-create and delete. A zone's name is what is passed wherever the base class
 * expects an id. The delegates convert Zone models to ZoneDto objects on the way out and back on
 * the way in.
 */
using CyroRex.mPOS.ApiClient;
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Models.Queries;
using CyroRex.Portos.POS.Infrastructure.Services;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CyroRex.Data.Querying;
using ZoneDto = CyroRex.mPOS.Core.DTOs.ZoneDto;
using CyroRex.Portos.Notifications.Core;
using Microsoft.Extensions.Logging;

namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    internal sealed class ZoneManager : DataStoreBase<Zone>, IZoneManager
    {
        private readonly ZoneApiClient api;



        public ZoneManager(NotificationDataStoreOptions options, PortosClient apiClient, IAuthManager authManager, IResourceNotificationClient notificationClient, IEventAggregator eventAggregator, ILoggerFactory loggerFactory)
            : base(options, notificationClient, authManager, eventAggregator, loggerFactory)
        {
            // The client is required; only its Zones sub-client is kept.
            if (apiClient is null) throw new ArgumentNullException(nameof(apiClient));

            api = apiClient.Zones;
        }



        public async Task<IReadOnlyList<Zone>> GetAllAsync(CancellationToken cancellationToken)
        {
            var query = new ZoneQuery();
            var result = await GetAllAsync(query, GetAllAsyncDelegate, cancellationToken)
                .ConfigureAwait(false);

            // Only the items are returned; the total count of the query result is dropped.
            return result.Items;
        }

        public Task<Zone> GetAsync(string zoneName, CancellationToken cancellationToken)
        {
            // The zone name is used as the id for the base class lookup.
            return base.GetByIdAsync(zoneName, GetAsyncDelegate, cancellationToken);
        }



        public Task<Zone> CreateAsync(Zone zone, CancellationToken cancellationToken)
        {
            // Always goes to the create endpoint through CreateAsyncDelegate.
            return base.CreateAsync(zone, CreateAsyncDelegate, cancellationToken);
        }

        public Task<Zone> UpdateOrCreateAsync(Zone zone, CancellationToken cancellationToken)
        {
            return UpdateOrCreateAsync(zone, UpdateOrCreateAsyncDelegate, cancellationToken);
        }

        public Task<Zone> DeleteAsync(string zoneName, CancellationToken cancellationToken)
        {
            return DeleteByIdAsync(zoneName, DeleteAsyncDelegate, cancellationToken);
        }



        private async Task<QueryResult<Zone>> GetAllAsyncDelegate(ZoneQuery query, CancellationToken cancellationToken)
        {
            var queryResultDto = await api.GetAll(query, cancellationToken).ConfigureAwait(false);

            return queryResultDto.ToQueryResult(query, i => i.ToModel());
        }

        private async Task<Zone> GetAsyncDelegate(string key, CancellationToken cancellationToken)
        {
            var dto = await api.Get(key, cancellationToken).ConfigureAwait(false);

            // A null dto from the API becomes a null zone.
            return dto?.ToModel();
        }

        private async Task<Zone> CreateAsyncDelegate(Zone model, CancellationToken cancellationToken)
        {
            var dto = ZoneDto.Create(model);
            var resultDto = await api.Create(dto, cancellationToken).ConfigureAwait(false);

            return resultDto.ToModel();
        }

        private async Task<Zone> UpdateOrCreateAsyncDelegate(Zone zone, CancellationToken cancellationToken)
        {
            if (zone is null)
                throw new ArgumentNullException(nameof(zone));

            // Whatever GetId returns is passed to Update; this delegate has no create branch, so
            // the create endpoint is reached only through CreateAsync.
            var id = zone.GetId();
            var dto = ZoneDto.Create(zone);

            var updatedDto = await api.Update(id, dto, cancellationToken).ConfigureAwait(false);
            var updatedModel = updatedDto.ToModel();

            return updatedModel;
        }

        private async Task<Zone> DeleteAsyncDelegate(string key, CancellationToken cancellationToken)
        {
            var dto = await api.Delete(key, cancellationToken).ConfigureAwait(false);

            // A null dto from the API becomes a null zone.
            return dto?.ToModel();
        }
    }
}
