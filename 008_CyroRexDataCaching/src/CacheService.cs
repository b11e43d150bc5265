/*
 * Wraps a named MemoryCache<T> and raises ItemUpdated and ItemRemoved for the entries it stores.
 * Set copies the caller's policy and hooks this class's handlers into its callbacks, so the
 * runtime's removal and update notices come back to OnCacheEntryRemoved or OnCacheEntryUpdate.
 * Query results are kept as key sets in resultCache. Reading a query rebuilds the list from the
 * item cache, and removal events prune those key sets or drop them. resultCache is shared between
 * caller threads and cache callbacks, so it is touched only under resultCacheLocker.
 */
using System.Runtime.Caching;

using System.Collections.Generic;
using System.Linq;
using System;

using CyroRex.Common;

namespace CyroRex.Data.Caching
{
    public class CacheService<T>
        : Disposable
        where T : class
    {
        /// <summary>
        /// The only store for item values; resultCache holds just their keys.
        /// </summary>
        private readonly MemoryCache<T> memoryCache;

        /// <summary>
        /// Key - Query
        /// Value - All associated keys (Note: All keys are also stored in <see cref="memoryCache"/>)
        /// </summary>
        private readonly IDictionary<Query<T>, ISet<string>> resultCache;
        /// <summary>
        /// Guards every read and write of resultCache, including those made from cache callbacks.
        /// </summary>
        private readonly object resultCacheLocker;



        public event EventHandler<CacheItemUpdatedEventArgs<T>> ItemUpdated;
        public event EventHandler<CacheItemRemovedEventArgs<T>> ItemRemoved;


        public string Name => memoryCache.Name;


        public CacheService(string name)
        {            
            memoryCache = new MemoryCache<T>(name);
            resultCache = new Dictionary<Query<T>, ISet<string>>();
            resultCacheLocker = new object();
        }



        public T Get(string key)
        {
            return memoryCache.Get(key);
        }

        /// <summary>
        /// The caller's policy object never reaches the cache itself, only the copy built below.
        /// </summary>
        public void Set(string key, T value, CacheItemPolicy policy)
        {
            if (policy == null)
            {
                throw new ArgumentNullException(nameof(policy));
            }


            {
                // Starts from the caller's callbacks; at most one branch below wraps one of them
                // in a runner that also calls this class's handler.
                CacheEntryRemovedCallback removedCallback = policy.RemovedCallback;
                CacheEntryUpdateCallback updateCallback = policy.UpdateCallback;


                // The hooked callbacks go into a copy of the caller's policy, so reusing one policy
                // for many items hooks each item once.
                if (updateCallback == null && removedCallback == null)
                {
                    // Just set one to delegate all work.
                    removedCallback = OnCacheEntryRemoved;
                }
                // Note: CacheItemPolicy Callback settings does not seem to allow any combination.
                // If changed, only last value will be used.
                else if (policy.UpdateCallback != null)
                {
                    // The caller's callback runs first, so any UpdatedCacheItem it sets is seen by
                    // OnCacheEntryUpdate, which chooses between an update and a removal event on
                    // that field.
                    updateCallback = new CacheEntryUpdateCallback(
                        new CacheEntryUpdateCallbackRunner(
                            policy.UpdateCallback,
                            OnCacheEntryUpdate).Run);
                }
                else if (policy.RemovedCallback != null)
                {
                    // This class's handler runs first, then the caller's.
                    removedCallback = new CacheEntryRemovedCallback(
                        new CacheEntryRemovedCallbackRunner(
                            OnCacheEntryRemoved,
                            policy.RemovedCallback).Run);
                }

                var ownPolicy = new CacheItemPolicy
                {
                    AbsoluteExpiration = policy.AbsoluteExpiration,
                    SlidingExpiration = policy.SlidingExpiration,
                    Priority = policy.Priority,
                    UpdateCallback = updateCallback,
                    RemovedCallback = removedCallback,
                };
                // Change monitors are shared by reference with the caller's policy, not cloned.
                foreach (var changeMonitor in policy.ChangeMonitors)
                    ownPolicy.ChangeMonitors.Add(changeMonitor);
                policy = ownPolicy;
            }


            var updatedArgs = new CacheItemUpdatedEventArgs<T>(key, value);

            // Storing over an existing key makes the runtime report the old entry as removed; that
            // notice stays silent, so handlers see only the ItemUpdated raised next.
            memoryCache.Set(key, value, policy);
            RaiseItemUpdated(updatedArgs);
        }

        /// <summary>
        /// Each item goes through the single-item Set, so each gets its own policy copy and its own
        /// ItemUpdated; a duplicate key overwrites the earlier item.
        /// </summary>
        public void Set(IEnumerable<T> items, Func<T, string> keySelector, CacheItemPolicy policy)
        {
            if (items == null)
            {
                throw new ArgumentNullException(nameof(items));
            }
            if (keySelector == null)
            {
                throw new ArgumentNullException(nameof(keySelector));
            }


            foreach (T item in items)
            {
                string key = keySelector.Invoke(item);

                Set(key, item, policy);
            }
        }

        /// <summary>
        /// Returns null when the key is absent. For a hooked entry, the removal is reported with
        /// reason Removed, which shrinks the matching query key sets rather than dropping them.
        /// </summary>
        public T Remove(string key)
        {
            return (T)memoryCache.Remove(key);
        }

        /// <summary>
        /// Trim(100) asks the cache to drop all entries; the query sets are then cleared outright,
        /// whatever the removal callbacks already pruned.
        /// </summary>
        public void Clear()
        {
            memoryCache.Trim(100);

            ClearResults();
        }

        public void ClearResults()
        {
            lock (resultCacheLocker)
            {
                resultCache.Clear();
            }
        }



        #region Items associated with query

        /// <summary>
        /// A later call with an equal query replaces its key set. Example: items with keys "1" and
        /// "2" store two entries and map the query to {"1","2"}.
        /// </summary>
        public virtual void Set(Query<T> query, IEnumerable<T> items, Func<T, string> keySelector, CacheItemPolicy policy)
        {
            if (query == null)
            {
                throw new ArgumentNullException(nameof(query));
            }
            if (items == null)
            {
                throw new ArgumentNullException(nameof(items));
            }
            if (keySelector == null)
            {
                throw new ArgumentNullException(nameof(keySelector));
            }


            // The HashSet collapses duplicate keys, so two items with key "1" leave one key,
            // holding the later item.
            var resultKeys = new HashSet<string>();


            foreach (T item in items)
            {
                string key = keySelector.Invoke(item);

                resultKeys.Add(key);


                Set(key, item, policy);
            }


            // Written only after all items are stored, so removal notices raised during the loop
            // cannot touch this new set.
            lock (resultCacheLocker)
            {
                resultCache[query] = resultKeys;
            }
        }

        /// <summary>
        /// Returns null on a miss, which is either an unknown query or one whose items are no
        /// longer all cached. A cached query with no items returns an empty list.
        /// </summary>
        public virtual IEnumerable<T> Get(Query<T> query)
        {
            if (query == null)
            {
                throw new ArgumentNullException(nameof(query));
            }


            ISet<string> resultKeys;
            bool hasResultKey;


            IEnumerable<T> result = null;


            lock (resultCacheLocker)
            {
                // Only the lookup is locked; the key set is read afterwards, outside the lock.
                hasResultKey = resultCache.TryGetValue(query, out resultKeys);
            }


            if (hasResultKey)
            {
                result = GetAllOrDefault(resultKeys);
            }


            return result;
        }

        /// <summary>
        /// All or nothing: one missing key turns the whole result into null, so callers never get a
        /// partial list. Example: keys {"1","2"} with "2" expired give null.
        /// </summary>
        IEnumerable<T> GetAllOrDefault(IEnumerable<string> keys)
        {
            var result = new List<T>();


            // Iterates over a copy of the keys taken up front.
            foreach (string key in keys.ToArray())
            {
                T item = Get(key);

                if (item == null)
                {
                    return null;
                }

                result.Add(item);
            }


            return result;
        }

        #endregion



        #region Event handlers

        /// <summary>
        /// Every cached query result is dropped before the event is raised.
        /// </summary>
        void OnCacheEntryUpdate(CacheEntryUpdateArguments arguments)
        {
            var updateCacheItem = arguments.UpdatedCacheItem;


            ClearResults();


            // A non-null UpdatedCacheItem, set by the caller's update callback that ran first,
            // means the entry is being replaced, so an update is reported; otherwise a removal is
            // reported.
            if (updateCacheItem != null)
            {
                string key = updateCacheItem.Key;
                var value = (T)updateCacheItem.Value;


                RaiseItemUpdated(new CacheItemUpdatedEventArgs<T>(key, value));
            }
            else
            {
                string key = arguments.Key;


                var removeReason = arguments.RemovedReason;
                // The value is read back from the source; the removal args constructor throws if
                // that read yields null.
                var value = (T)arguments.Source.Get(key);


                var args = new CacheItemRemovedEventArgs<T>(key, value, removeReason);


                RaiseItemRemoved(args);
            }
        }

        void OnCacheEntryRemoved(CacheEntryRemovedArguments arguments)
        {
            string key = arguments.CacheItem.Key;
            var value = (T)arguments.CacheItem.Value;
            CacheEntryRemovedReason removeReason = arguments.RemovedReason;


            // If the key is still present after the removal notice, the entry was replaced by a
            // new Set, which raises ItemUpdated itself; this is not a removal.
            if (arguments.Source.Get(key) == null)
            {
                var removedArgs = new CacheItemRemovedEventArgs<T>(key, value, removeReason);


                RaiseItemRemoved(removedArgs);
            }
        }

        /// <summary>
        /// Example: query Q maps to {"1","2"}. An explicit removal of "1" leaves Q at {"2"}; expiry
        /// or eviction of "1" drops Q, so the next Get(Q) is a miss.
        /// </summary>
        void RemoveFromResultCache(string key, CacheEntryRemovedReason removeReason)
        {
            lock (resultCacheLocker)
            {
                // ToArray materialises the matches first, because removing entries from
                // resultCache while enumerating it would throw.
                var queryAssociatedKeysArray = resultCache.Where(i => i.Value.Contains(key)).ToArray();


                for (int i = 0; i < queryAssociatedKeysArray.Length; i++)
                {
                    Query<T> q = queryAssociatedKeysArray[i].Key;
                    ISet<string> keys = queryAssociatedKeysArray[i].Value;


                    switch (removeReason)
                    {
                        case CacheEntryRemovedReason.Removed:
                            keys.Remove(key);

                            break;


                        // Every reason other than Removed, such as Expired or Evicted, discards
                        // the whole query.
                        default:
                            resultCache.Remove(q);

                            break;
                    }
                }
            }
        }

        void RaiseItemUpdated(CacheItemUpdatedEventArgs<T> args)
        {
            OnItemUpdated(args);

            ItemUpdated?.Invoke(this, args);
        }
        /// <summary>
        /// OnItemRemoved runs before the subscribers, so the query sets are already pruned when
        /// ItemRemoved handlers run.
        /// </summary>
        void RaiseItemRemoved(CacheItemRemovedEventArgs<T> args)
        {
            OnItemRemoved(args);

            ItemRemoved?.Invoke(this, args);
        }

        void OnItemUpdated(CacheItemUpdatedEventArgs<T> args)
        {
        }

        void OnItemRemoved(CacheItemRemovedEventArgs<T> args)
        {
            RemoveFromResultCache(args.Key, args.Reason);
        }

        #endregion



        /// <summary>
        /// The base disposal runs first, then the wrapped cache is disposed.
        /// </summary>
        protected override void DisposeManaged()
        {
            base.DisposeManaged();


            memoryCache.Dispose();
        }
    }
}
