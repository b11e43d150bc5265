/*
 * Adds CacheService overloads that take the cache key from the model ID. Untyped IModel IDs become
 * keys through ToString, and a null ID fails with InvalidOperationException; the typed overloads
 * instead pass the TKey ID through a caller-supplied converter.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Caching;

using CyroRex.Data.Helpers;

namespace CyroRex.Data.Caching.Extensions
{
    public static class CacheServiceExtensions
    {
        public static void Set<T>(this CacheService<T> self, IEnumerable<T> items, CacheItemPolicy policy)
            where T : class, IModel
        {
            self.Set(items, GetStringModelId, policy);
        }



        /// <summary>
        /// Example: with keyConverter id =&gt; "user:" + id, an item with ID 7 is stored under
        /// "user:7" and listed under that key for the query.
        /// </summary>
        public static void Set<T, TKey>(this CacheService<T> self, Query<T> query, IEnumerable<T> items, Func<TKey, string> keyConverter, CacheItemPolicy policy)
            where T : class, IModel<TKey>
        {
            if (keyConverter == null)
            {
                throw new ArgumentNullException(nameof(keyConverter));
            }


            self.Set(query, items, i => keyConverter(i.GetId()), policy);
        }



        /// <summary>
        /// When keyConverter is null, the key comes from the model ID's ToString.
        /// </summary>
        public static void Set<T, TKey>(this CacheService<T> self, T item, Func<TKey, string> keyConverter, CacheItemPolicy policy)
            where T : class, IModel<TKey>
        {
            var key = keyConverter != null ? keyConverter(item.GetId()) : GetStringModelId(item);


            self.Set(key, item, policy);
        }



        /// <summary>
        /// A null model fails here, before its ID is read.
        /// </summary>
        private static object GetModelId(IModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }


            return model.GetId();
        }

        private static string GetStringModelId(IModel model)
        {
            return ConvertModelId(GetModelId(model));
        }

        /// <summary>
        /// Null IDs are rejected; any other ID becomes its ToString text.
        /// </summary>
        private static string ConvertModelId(object id)
        {
            if (id == null)
            {
                throw new InvalidOperationException(Resources.Messages.ModelHasNoID);
            }

            return id.ToString();
        }
    }
}
