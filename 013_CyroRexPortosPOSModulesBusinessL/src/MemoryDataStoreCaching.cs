/*
 * Builds the in-memory set of caches for a store. The model cache turns ids into string keys
 * through the given converter, and the query-result and query-count caches sit beside it. Each
 * cache is sized by its own section of the options.
 */
using CyroRex.Data;

namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    public class MemoryDataStoreCaching<TKey, TModel> : DataStoreCaching<TKey, TModel> where TModel : class, IModel<TKey>
    {
        public MemoryDataStoreCaching(
            DataStoreMemoryCachingOptions options,
            IModelIdToStringConverter<TKey> modelIdConverter) : base(
                CreateModelCache(options?.ModelCache, modelIdConverter),
                CreateQueryResultCache(options?.QueryResultCache),
                CreateQueryCountResultCache(options?.QueryCountResultCache))
        {
        }

        private static MemoryDataStoreModelCacheService<TKey, TModel> CreateModelCache(DataStoreModelMemoryCacheOptions options, IModelIdToStringConverter<TKey> modelIdConverter)
        {
            return new MemoryDataStoreModelCacheService<TKey, TModel>(options, modelIdConverter);
        }

        private static MemoryDataStoreQueryResultCacheService<TKey, TModel> CreateQueryResultCache(DataStoreQueryResultMemoryCacheOptions options)
        {
            return new MemoryDataStoreQueryResultCacheService<TKey, TModel>(options);
        }

        private static MemoryDataStoreQueryCountResultCacheService CreateQueryCountResultCache(DataStoreQueryCountResultMemoryCacheOptions options)
        {
            return new MemoryDataStoreQueryCountResultCacheService(options);
        }
    }

    public class MemoryDataStoreCaching<TModel> : MemoryDataStoreCaching<string, TModel> where TModel : class, IModel<string>
    {
        /// <summary>
        /// String-keyed stores take the string converter's shared instance, so only the options are
        /// needed.
        /// </summary>
        public MemoryDataStoreCaching(DataStoreMemoryCachingOptions options) : base(options, StringModelIdToStringConverter.Instance)
        {
        }
    }
}
