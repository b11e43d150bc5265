/*
 * Holds up to Capacity key–value pairs and, when adding a new key would exceed that count, drops
 * and disposes the least recently used entry. A dictionary maps each key to its node in a linked
 * list ordered from least recently used at the front to most recently used at the back. Reads move
 * a node to the back, inserts append there, and eviction takes the front. State is guarded by a
 * lock on the dictionary, which is re-entrant, so methods can call one another while holding it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyroRex.Data.Caching
{
    public class LruCache<TKey, TValue>
    {
        private readonly Dictionary<TKey, LinkedListNode<LruCacheItem>> cacheMap = new Dictionary<TKey, LinkedListNode<LruCacheItem>>();
        private readonly LinkedList<LruCacheItem> lruList = new LinkedList<LruCacheItem>();
        private readonly Action<TValue> dispose;

        public LruCache(int capacity, Action<TValue> dispose = null)
        {
            this.Capacity = capacity;
            this.dispose = dispose;
        }

        public int Capacity { get; }

        public bool TryGet(TKey key, out TValue value)
        {
            lock (cacheMap)
            {
                if (cacheMap.TryGetValue(key, out var node))
                {
                    value = node.Value.Value;

                    // Moving the node to the back marks it most recent: with capacity 2, adding A
                    // then B and reading A makes B the next entry evicted.
                    lruList.Remove(node);
                    lruList.AddLast(node);
                    return true;
                }
                value = default(TValue);
                return false;
            }
        }

        /// <summary>
        /// The factory runs while the lock is held, so a second caller for the same key waits and
        /// then finds the stored value.
        /// </summary>
        public TValue GetOrAdd(TKey key, Func<TValue> valueFactory)
        {
            lock (cacheMap)
            {
                if (TryGet(key, out var value) == false)
                {
                    value = valueFactory();
                    Add(key, value);
                }
                return value;
            }
        }

        public void Set(TKey key, TValue value)
        {
            lock (cacheMap)
            {
                // Removing first lowers the count, so replacing an existing key never evicts a
                // different entry.
                if (TryRemove(key, out var oldValue))
                {
                    dispose?.Invoke(oldValue);
                }
                Add(key, value);
            }
        }

        public bool TryRemove(TKey key, out TValue value)
        {
            lock (cacheMap)
            {
                if (cacheMap.TryGetValue(key, out var node))
                {
                    // The value is handed back to the caller without being disposed.
                    lruList.Remove(node);
                    cacheMap.Remove(key);
                    value = node.Value.Value;
                    return true;
                }
                value = default(TValue);
                return false;
            }
        }

        public void Clear()
        {
            lock (cacheMap)
            {
                // Keys are copied first because TryRemove changes the dictionary, which would
                // break enumeration of its live key collection.
                var keys = cacheMap.Keys.ToArray();
                foreach (var key in keys)
                {
                    if (TryRemove(key, out var removed))
                    {
                        dispose?.Invoke(removed);
                    }
                }
            }
        }

        private void Add(TKey key, TValue value)
        {
            lock (cacheMap)
            {
                // Eviction happens before insertion, and Remove hands the evicted value to the
                // dispose callback.
                if (cacheMap.Count >= Capacity)
                {
                    RemoveFirst();
                }

                var node = new LinkedListNode<LruCacheItem>(new LruCacheItem(key, value));
                cacheMap.Add(key, node);
                lruList.AddLast(node);
            }
        }

        private LinkedListNode<LruCacheItem> RemoveFirst()
        {
            var node = lruList.First;
            if (node != null)
            {
                Remove(node);
                return node;
            }
            return null;
        }

        public IDictionary<TKey, TValue> GetAllEntries()
        {
            // Builds a new dictionary, so callers can read it after the lock is released.
            lock (cacheMap)
                return lruList.ToDictionary(i => i.Key, i => i.Value);
        }


        private void Remove(LinkedListNode<LruCacheItem> node)
        {
            lock (cacheMap)
            {
                lruList.Remove(node);
                cacheMap.Remove(node.Value.Key);
                dispose?.Invoke(node.Value.Value);
            }
        }

        /// <summary>
        /// The key is kept beside the value so eviction from the list front can also delete the
        /// matching dictionary entry.
        /// </summary>
        private sealed class LruCacheItem
        {
            public LruCacheItem(TKey k,
            TValue v)
            {
                this.Key = k;
                this.Value = v;
            }
            public TKey Key { get; }
            public TValue Value { get; }
        }
    }
}
