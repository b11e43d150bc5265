/*
 * Loads PLUs from the API, either by string id or by a PluId built from code and stock name. A
 * private PluIdMap records which store id belongs to which PluId, so a repeated PluId lookup can
 * be answered from the cached model instead of a filtered query. OnChanged keeps that map in step
 * with store change notifications, and GetAsync removes entries whose model is no longer cached.
 * All map access is serialised by a lock on the map's dictionary.
 */
using Microsoft.Extensions.Logging;
using CyroRex.Collections.Extensions;
using CyroRex.Data.Querying;
using CyroRex.mPOS.ApiClient;
using CyroRex.mPOS.Core.DTOs.Extensions;
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Models.Queries;
using CyroRex.NData.Extensions;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Resources.Messages;
using CyroRex.Reflection.Extensions;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    internal class PluManager : DataStoreBase<Plu>, IPluManager
    {
        private readonly PluApiClient api;
        /// <summary>
        /// Reverse index from store id to PluId. It is filled only by OnChanged and GetAsync and
        /// emptied on Reset.
        /// </summary>
        private readonly PluIdMap pluIdMap;

        public PluManager(
            NotificationDataStoreOptions options,
            PortosClient apiClient,
            IAuthManager authManager,
            IEventAggregator eventAggregator,
            IResourceNotificationClient notificationClient,
            ILoggerFactory loggerFactory)
            : base(options, notificationClient, authManager, eventAggregator, loggerFactory)
        {
            this.api = (apiClient ?? throw new ArgumentNullException(nameof(apiClient))).Plus;
            this.pluIdMap = new PluIdMap();
        }

        public Task<QueryResult<Plu>> GetAllAsync(PluQuery query, CancellationToken cancellationToken)
        {
            return GetAllAsync(query, GetAllAsyncDelegate, cancellationToken);
        }

        private async Task<QueryResult<Plu>> GetAllAsyncDelegate(PluQuery query, CancellationToken cancellationToken)
        {
            var dtos = await this.api.GetAll(query, cancellationToken).ConfigureAwait(false);
            return dtos.ToQueryResult(query, i => i.ToModel());
        }

        public Task<Plu> GetAsync(string id, CancellationToken cancellationToken)
        {
            return GetByIdAsync(id, GetAsyncDelegate, cancellationToken);
        }

        private async Task<Plu> GetAsyncDelegate(string key, CancellationToken cancellationToken)
        {
            var dto = await this.api.Get(key, cancellationToken).ConfigureAwait(false);
            // A missing DTO yields null instead of throwing.
            return dto?.ToModel();
        }

        public async Task<Plu> GetAsync(PluId pluId, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            Plu plu = null;

            // Fast path: a mapped id is used only if the model is still present in Caching.Model.
            if (this.pluIdMap.TryGetId(pluId, out var id)) {
                if (!this.Caching.Model.TryGet(id, out plu)) {
                    // The map pointed at a model that is no longer cached, so the stale entry is
                    // removed and plu stays null, which forces the query below.
                    this.pluIdMap.UnMap(id);
                }
            }

            if (plu is null) {
                var query = new PluQuery();
                query.Filter.Code.Equal(pluId.Code);
                query.Filter.StockName.Equal(pluId.StockName);

                // Falls back to the API with both code and stock name as filters, since a PluId is
                // identified only by that pair.
                var results = await GetAllAsync(query, cancellationToken).ConfigureAwait(true);

                // Exactly one match is required. No match or several matches throw, so plu is
                // never null when DeepClone is called below.
                if (results.Count == 1) {
                    plu = results.Items[0];
                    // The found PLU is handed to SetModel so that later lookups for the same PluId
                    // can take the cached path.
                    this.SetModel(plu);
                } else if (results.Count == 0) {
                    throw new InvalidOperationException(
                        string.Format(
                            CultureInfo.InvariantCulture,
                            GeneralMessages.PluNotFoundByCodeAndStockNameFormat, pluId.Code, pluId.StockName));
                } else if (results.Count > 1) {
                    throw new InvalidOperationException("More than one PLU's was found.");
                }
            }

            // Callers receive the DeepClone result, not the instance held in the cache.
            return plu.DeepClone();
        }

        protected override void OnChanged(DataStoreChanged e)
        {
            switch (e.Action) {
                case DataStoreChangeAction.Added:
                    if (e.Resources != null) {
                        e.Resources.ForEach<Plu>(i => this.pluIdMap.Map(i.Id, PluId.Create(i)));
                    }
                    break;

                case DataStoreChangeAction.Updated:
                    // Updated ids are unmapped first, so an update event that carries no Resources
                    // still drops the stale mappings and the next GetAsync queries again.
                    e.GetResourceInfo().ForEach(i => this.pluIdMap.UnMap(i.Id));

                    if (e.Resources != null) {
                        // Re-mapping rebuilds the PluId from the updated PLU, so a changed code or
                        // stock name replaces the old pair.
                        e.Resources.ForEach<Plu>(i => this.pluIdMap.Map(i.Id, PluId.Create(i)));
                    }
                    break;

                case DataStoreChangeAction.Deleted:
                    e.GetResourceInfo().ForEach(i => this.pluIdMap.UnMap(i.Id));
                    break;

                case DataStoreChangeAction.Reset:
                    // Reset drops every mapping, and each later PluId lookup then starts with a
                    // query.
                    this.pluIdMap.Clear();
                    break;
            }
        }

        /// <summary>
        /// Holds the store id to PluId pairs behind a lock, because OnChanged and GetAsync both
        /// read and change it.
        /// </summary>
        private sealed class PluIdMap
        {
            private readonly IDictionary<string, PluId> map;

            public PluIdMap()
            {
                this.map = new Dictionary<string, PluId>();
            }

            public bool TryGetId(PluId stockId, out string id)
            {
                KeyValuePair<string, PluId> kv;
                lock (this.map) {
                    // The dictionary is keyed by store id, so a lookup by PluId scans every entry
                    // and compares values. It costs time in proportion to the map's size, and the
                    // first match wins.
                    kv = this.map.FirstOrDefault(i => i.Value == stockId);
                }

                // FirstOrDefault yields a default pair when nothing matches, so a default pair is
                // treated as not found and id is set to null.
                var contains = !kv.EqualsDefaultValue();
                id = contains ? kv.Key : null;

                return contains;
            }

            public void Map(string id, PluId pluId)
            {
                lock (this.map) {
                    // Indexer assignment overwrites an existing entry for the id, so mapping the
                    // same id twice keeps only the latest PluId.
                    this.map[id] = pluId;
                }
            }

            public void UnMap(string id)
            {
                lock (this.map) {
                    this.map.Remove(id);
                }
            }

            public void Clear()
            {
                lock (this.map) {
                    this.map.Clear();
                }
            }
        }
    }
}
