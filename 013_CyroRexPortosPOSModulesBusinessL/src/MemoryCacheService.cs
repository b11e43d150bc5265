/*
 * Wraps a size-bounded LRU cache keyed by string and takes a lock on it for every operation, so
 * each call runs alone against the cache. The capacity is MaxSize from the options, with no
 * default set here.
 */
using CyroRex.Data.Caching;
using System;
using System.Linq;

namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    public class MemoryCacheService<T> : ICacheService<string, T> where T : class
    {
        private readonly LruCache<string, T?> cache;

        public MemoryCacheService(MemoryCacheServiceOptions options)
        {
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }

            cache = new LruCache<string, T?>(options.MaxSize);
        }

        public void Set(string key, T value)
        {
            lock (cache)
            {
                cache.Set(key, value);
            }
        }

        public bool TryGet(string key, out T value)
        {
            lock (cache)
            {
                return cache.TryGet(key, out value);
            }
        }

        public bool TryRemove(string key, out T value)
        {
            lock (cache)
            {
                return cache.TryRemove(key, out value);
            }
        }

        public int RemoveWhere(Func<T, bool> predicate)
        {
            lock (cache)
            {
                // The predicate runs under the lock, and TryRemove runs only for entries it
                // accepts. The count is of entries actually removed.
                var count = cache.GetAllEntries().Count(i => predicate(i.Value) && cache.TryRemove(i.Key, out _));
                return count;
            }
        }

        public void Clear()
        {
            lock (cache)
            {
                cache.Clear();
            }
        }
    }

    public class MemoryCacheServiceOptions
    {
        /// <summary>
        /// No default here; callers copy it from the store-level options.
        /// </summary>
        public int MaxSize { get; set; }
    }
}
