/*
 * Keeps query counts in a string-keyed memory cache, one entry per query string, sized by MaxSize
 * from its options; a null options object throws. Every method hands straight through to the
 * memory cache, so its locking and LRU eviction govern this cache.
 */
using System;

namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    public class MemoryDataStoreQueryCountResultCacheService : IDataStoreQueryCountResultCacheService
    {
        private readonly MemoryCacheService<QueryCountResult> cache;

        public MemoryDataStoreQueryCountResultCacheService(DataStoreQueryCountResultMemoryCacheOptions options)
        {
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }

            var memoryCacheOptions = new MemoryCacheServiceOptions() { MaxSize = options.MaxSize };
            cache = new MemoryCacheService<QueryCountResult>(memoryCacheOptions);
        }

        public void Set(string key, QueryCountResult value)
        {
            cache.Set(key, value);
        }

        public bool TryGet(string key, out QueryCountResult value)
        {
            return cache.TryGet(key, out value);
        }

        public bool TryRemove(string key, out QueryCountResult value)
        {
            return cache.TryRemove(key, out value);
        }

        public void Clear()
        {
            cache.Clear();
        }
    }
}
