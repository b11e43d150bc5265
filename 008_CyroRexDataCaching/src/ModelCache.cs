/*
 * Specialises MemoryCache<TModel> for models whose ID becomes the cache key, and by default names
 * the cache after the model type. Single-model Set rejects null models and IDs that
 * HasDefaultValue flags, then stores the model under the ID's ToString. Two ID sources are used:
 * the policy overload calls GetId, while the expiration overload uses a delegate from ModelHelper.
 * GetAll reads lists stored under one key.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Caching;

using CyroRex.Reflection.Extensions;

namespace CyroRex.Data.Caching
{
    public class ModelCache<TModel> : MemoryCache<TModel>
        where TModel : class, IModel
    {
        /// <summary>
        /// Uses the type's short name, without its namespace.
        /// </summary>
        public ModelCache()
            : this(typeof(TModel).Name)
        {
        }
        public ModelCache(string cacheName)
            : base(cacheName)
        {
        }



        public void Set(TModel value, CacheItemPolicy policy)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }


            var id = value.GetId();


            if (id.HasDefaultValue())
            {
                throw new ArgumentException(Resources.Messages.ModelHasNoID, nameof(value));
            }


            // Example: an ID of 42 is stored under the key "42".
            var key = id.ToString();


            Set(key, value, policy);
        }
        /// <summary>
        /// Each key comes from the selector, not from the model ID; a repeated key keeps the later
        /// item.
        /// </summary>
        public void Set(IEnumerable<TModel> items, Func<TModel, string> keySelector, DateTimeOffset absoluteExpiration)
        {
            if (items == null)
            {
                throw new ArgumentNullException(nameof(items));
            }
            if (keySelector == null)
            {
                throw new ArgumentNullException(nameof(keySelector));
            }


            foreach (TModel item in items)
            {
                string key = keySelector.Invoke(item);

                Set(key, item, absoluteExpiration);
            }
        }
        public void Set(IEnumerable<TModel> items, CacheItemPolicy policy)
        {
            if (items == null)
            {
                throw new ArgumentNullException(nameof(items));
            }


            foreach (TModel item in items)
            {
                // Models are stored one by one, so a model without an ID throws partway through
                // and leaves the earlier ones stored.
                Set(item, policy);
            }
        }
        public void Set(IEnumerable<TModel> items, DateTimeOffset absoluteExpiration)
        {
            if (items == null)
            {
                throw new ArgumentNullException(nameof(items));
            }


            foreach (TModel item in items)
            {
                Set(item, absoluteExpiration);
            }
        }
        public void Set(TModel value, DateTimeOffset absoluteExpiration)
        {
            var key = GetModelKey(value);

            Set(key, value, absoluteExpiration);
        }

        static string GetModelKey(TModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }


            // A new delegate is built on each call, from the model's runtime type rather than from
            // TModel.
            Func<object, object> getModelKeyDelegate = Helpers.ModelHelper.CreateGetModelKeyDelegate(model.GetType());

            object id = getModelKeyDelegate(model);


            if (id.HasDefaultValue())
            {
                throw new ArgumentException(Resources.Messages.ModelHasNoID);
            }


            return id.ToString();
        }



        /// <summary>
        /// Returns null when the key is missing or holds a single model rather than a list.
        /// </summary>
        public IEnumerable<TModel> GetAll(string key)
        {
            return GetAs<IEnumerable<TModel>>(key);
        }
    }
}
