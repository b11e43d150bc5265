/*
 * Subclasses the runtime MemoryCache under a given name, with no configuration, and checks values
 * against TModel. The inherited Add, AddOrGetExisting and Set overrides all funnel into the
 * string-key AddOrGetExisting or Set, which call ValidateValue before the base store. The typed
 * overloads call the base directly and skip that check. This is what lets Set store an
 * IEnumerable<TModel> under one key, and Get and GetAs read a value back as a single model or as a
 * list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Caching;

namespace CyroRex.Data.Caching
{
    // Values must be IEnumerable<TModel> or TModel only.
    public class MemoryCache<TModel>
        : MemoryCache
    {
        public MemoryCache(string name)
            : base(name, null)
        {
        }



        /// <summary>
        /// The CacheItem overload always returns a new wrapper, so success shows as a null Value in
        /// it, meaning nothing was stored under that key before.
        /// </summary>
        public override bool Add(CacheItem item, CacheItemPolicy policy)
        {
            CacheItem result = AddOrGetExisting(item, policy);

            return result == null || result.Value == null;
        }
        /// <summary>
        /// The base returns null when the entry was added and the existing value otherwise.
        /// </summary>
        public override bool Add(string key, object value, CacheItemPolicy policy, string regionName = null)
        {
            return AddOrGetExisting(key, value, policy, regionName) == null;
        }
        /// <summary>
        /// Example: an absoluteExpiration one hour ahead gives a policy expiring then, with the
        /// default of no sliding expiration.
        /// </summary>
        public override bool Add(string key, object value, DateTimeOffset absoluteExpiration, string regionName = null)
        {
            var policy = new CacheItemPolicy
            {
                AbsoluteExpiration = absoluteExpiration
            };

            return Add(key, value, policy, regionName);
        }


        public override CacheItem AddOrGetExisting(CacheItem item, CacheItemPolicy policy)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }


            ValidateValue(item.Value);


            // The key is kept; the returned item's value is the pre-existing one or null.
            return new CacheItem(item.Key, AddOrGetExisting(item.Key, item.Value, policy));
        }
        public override object AddOrGetExisting(string key, object value, DateTimeOffset absoluteExpiration, string regionName = null)
        {
            var policy = new CacheItemPolicy
            {
                AbsoluteExpiration = absoluteExpiration
            };

            return AddOrGetExisting(key, value, policy, regionName);
        }
        public override object AddOrGetExisting(string key, object value, CacheItemPolicy policy, string regionName = null)
        {
            ValidateValue(value);


            return base.AddOrGetExisting(key, value, policy, regionName);
        }

        /// <summary>
        /// Passes straight through; returns the removed value, or null when the key is absent.
        /// </summary>
        public override object Remove(string key, string regionName = null)
        {
            return base.Remove(key, regionName);
        }

        public override void Set(CacheItem item, CacheItemPolicy policy)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }


            // Forwards to the string overload, so the value is validated once, there.
            Set(item.Key, item.Value, policy);
        }
        public override void Set(string key, object value, DateTimeOffset absoluteExpiration, string regionName = null)
        {
            var policy = new CacheItemPolicy
            {
                AbsoluteExpiration = absoluteExpiration
            };

            Set(key, value, policy, regionName);
        }
        public override void Set(string key, object value, CacheItemPolicy policy, string regionName = null)
        {
            ValidateValue(value);


            base.Set(key, value, policy, regionName);
        }



        /// <summary>
        /// When a list is stored under the key, this cast throws; read such keys with GetAs.
        /// </summary>
        public TModel Get(string key)
        {
            return (TModel)base.Get(key);
        }
        /// <summary>
        /// Returns null both when the key is missing and when the stored value is not a T.
        /// </summary>
        public T GetAs<T>(string key) where T : class, IEnumerable<TModel>
        {
            return base.Get(key) as T;
        }

        public void Set(string key, TModel value, CacheItemPolicy policy)
        {
            base.Set(key, value, policy);
        }
        /// <summary>
        /// Each item is stored under its own key; when two items share a key, the later one wins.
        /// </summary>
        public void Set(IEnumerable<TModel> items, Func<TModel, string> keySelector, CacheItemPolicy policy)
        {
            if (items == null)
            {
                throw new ArgumentNullException(nameof(items));
            }


            foreach (TModel item in items)
            {
                string key = keySelector.Invoke(item);

                Set(key, item, policy);
            }
        }
        public void Set(string key, TModel value, DateTimeOffset absoluteExpiration)
        {
            base.Set(key, value, absoluteExpiration);
        }
        /// <summary>
        /// Not validated, because ValidateValue would reject a list: its type is not assignable to
        /// TModel.
        /// </summary>
        public void Set(string key, IEnumerable<TModel> items, CacheItemPolicy policy)
        {
            base.Set(key, items, policy);
        }



        /// <summary>
        /// Null passes, since there is nothing to check. Example: with TModel Stream, a
        /// MemoryStream passes and a string throws ArgumentException.
        /// </summary>
        protected virtual void ValidateValue(object value)
        {
            if (value != null)
            {
                Type type = typeof(TModel);
                Type valueType = value.GetType();


                if (!type.IsAssignableFrom(valueType))
                {
                    throw new ArgumentException(string.Format("Provided value is not of type '{0}'.", type), nameof(value));
                }
            }
        }
    }
}
