/*
 * Lets a store turn its caching on and off without changing its callers. The three cache
 * properties read through currentCaching, which points either at the real caching passed in or at
 * a private set of void services that store nothing and always report a miss. The wrapper starts
 * disabled. Flipping Enabled only swaps that pointer, so entries in the real caches are kept while
 * disabled and become visible again after re-enabling.
 */
using CyroRex.Data;
using CyroRex.Data.Querying;
using System;

namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    internal class EnablableDataStoreCaching<TKey, TModel> : IDataStoreCaching<TKey, TModel> where TModel : class, IModel<TKey>
    {
        /// <summary>
        /// Plugs the three no-op services into the normal caching type, so both sets can sit in the
        /// same field.
        /// </summary>
        private class VoidDataStoreCaching<T2, T3> : DataStoreCaching<T2, T3> where T3 : class, IModel<T2>
        {
            public VoidDataStoreCaching() : base(new VoidDataStoreModelCacheService<T2, T3>(), new VoidDataStoreQueryResultCacheService<T2, T3>(), VoidDataStoreQueryCountResultCacheService.Instance)
            {
            }
        }

        private class VoidDataStoreModelCacheService<T2, T3> : IDataStoreModelCacheService<T2, T3> where T3 : class, IModel<T2>
        {
            public bool TryGet(T2 key, out T3 value)
            {
                // Always a miss with a default value, so callers fall through to their backend.
                value = default;
                return false;
            }

            /// <summary>
            /// Discards the value, so a later TryGet still misses.
            /// </summary>
            public void Set(T3 value)
            {
            }

            public bool TryRemove(T2 key, out T3 model)
            {
                model = default;
                return false;
            }

            public void Clear()
            {
            }
        }

        private class VoidDataStoreQueryResultCacheService<T2, T3> : IDataStoreQueryResultCacheService<T2, T3> where T3 : class, IModel<T2>
        {
            /// <summary>
            /// Query-result misses hand back null rather than an empty result.
            /// </summary>
            public bool TryGet(string key, out QueryResult<T3> value)
            {
                value = null;
                return false;
            }

            public void Set(string key, QueryResult<T3> value)
            {
            }

            public bool TryRemove(string key, out QueryResult<T3> value)
            {
                value = null;
                return false;
            }

            public void Clear()
            {
            }

            /// <summary>
            /// Nothing is held, so no results are ever removed.
            /// </summary>
            public int RemoveResultsWithModelId(T2 modelId)
            {
                return 0;
            }
        }

        private class VoidDataStoreQueryCountResultCacheService : IDataStoreQueryCountResultCacheService
        {
            /// <summary>
            /// Having no type parameters, one shared instance serves every wrapper.
            /// </summary>
            public static VoidDataStoreQueryCountResultCacheService Instance { get; } = new VoidDataStoreQueryCountResultCacheService();

            public bool TryGet(string key, out QueryCountResult value)
            {
                value = null;
                return false;
            }

            public void Set(string key, QueryCountResult value)
            {
            }

            public bool TryRemove(string key, out QueryCountResult value)
            {
                value = null;
                return false;
            }

            public void Clear()
            {
            }
        }

        private readonly DataStoreCaching<TKey, TModel> caching;
        private readonly VoidDataStoreCaching<TKey, TModel> voidCaching = new VoidDataStoreCaching<TKey, TModel>();
        /// <summary>
        /// Read on every property access, so a service reference taken before a toggle keeps
        /// pointing at the old set.
        /// </summary>
        private DataStoreCaching<TKey, TModel> currentCaching;
        private bool enabled;

        public EnablableDataStoreCaching(DataStoreCaching<TKey, TModel> caching)
        {
            this.caching = caching ?? throw new ArgumentNullException(nameof(caching));
            currentCaching = voidCaching;
        }

        public bool Enabled
        {
            get => enabled;
            set
            {
                // Setting the same value again does nothing.
                if (value != enabled)
                {
                    enabled = value;
                    OnEnabledChanged(value);
                }
            }
        }

        public IDataStoreModelCacheService<TKey, TModel> Model => currentCaching.Model;
        public IDataStoreQueryResultCacheService<TKey, TModel> QueryResult => currentCaching.QueryResult;
        public IDataStoreQueryCountResultCacheService QueryCountResult => currentCaching.QueryCountResult;

        private void OnEnabledChanged(bool enabled)
        {
            // The real caches are neither cleared nor filled here.
            currentCaching = enabled ? caching : voidCaching;
        }
    }

    internal class EnablableDataStoreCaching<TModel> : EnablableDataStoreCaching<string, TModel> where TModel : class, IModel<string>
    {
        public EnablableDataStoreCaching(DataStoreCaching<string, TModel> caching) : base(caching)
        {
        }
    }
}
