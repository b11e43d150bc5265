/*
 * Keeps whole query results in a string-keyed memory cache sized by MaxSize from its options, and
 * can drop every cached result that lists a given model. The string-keyed subclass only fixes the
 * id type.
 */
using CyroRex.Data;
using CyroRex.Data.Querying;
using System;
using System.Linq;

namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    public class MemoryDataStoreQueryResultCacheService<TKey, TModel> : IDataStoreQueryResultCacheService<TKey, TModel> where TModel : class, IModel<TKey>
    {
        /// <summary>
        /// Values are stored and returned as given; any cloning is done by the caller.
        /// </summary>
        private readonly MemoryCacheService<QueryResult<TModel>> cache;

        public MemoryDataStoreQueryResultCacheService(DataStoreQueryResultMemoryCacheOptions options)
        {
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }

            var memoryCacheOptions = new MemoryCacheServiceOptions() { MaxSize = options.MaxSize };
            cache = new MemoryCacheService<QueryResult<TModel>>(memoryCacheOptions);
        }

        public void Set(string key, QueryResult<TModel> value)
        {
            cache.Set(key, value);
        }

        public bool TryGet(string key, out QueryResult<TModel> value)
        {
            return cache.TryGet(key, out value);
        }

        public bool TryRemove(string key, out QueryResult<TModel> value)
        {
            return cache.TryRemove(key, out value);
        }

        public void Clear()
        {
            cache.Clear();
        }

        public int RemoveResultsWithModelId(TKey modelId)
        {
            // Ids are compared with Equals on the model's id. Example: with q1 holding items a and
            // b and q2 holding c, removing b drops q1 only and returns 1.
            return cache.RemoveWhere(qr => qr.Items.Any(i => i.GetId().Equals(modelId)));
        }
    }

    public class MemoryDataStoreQueryResultCacheService<TModel> : MemoryDataStoreQueryResultCacheService<string, TModel> where TModel : class, IModel<string>
    {
        public MemoryDataStoreQueryResultCacheService(DataStoreQueryResultMemoryCacheOptions options) : base(options)
        {
        }
    }
}
