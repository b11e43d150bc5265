/*
 * Stores a batch of models by calling the cache's single-item Set for each one, in enumeration
 * order, after checking that neither the cache nor the sequence is null. Whatever that Set does
 * per item, such as the version check in the memory model cache, applies to each one.
 */
using CyroRex.Data;
using CyroRex.Portos.API.Core.DTOs.Queries;
using System;
using System.Collections.Generic;

namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    public static class IDataStoreModelCacheServiceExtensions
    {
        public static void Set<TKey, TModel>(this IDataStoreModelCacheService<TKey, TModel> self, IEnumerable<TModel> items) where TModel : class, IModel<TKey>
        {
            if (self == null)
            {
                throw new ArgumentNullException(nameof(self));
            }
            if (items == null)
            {
                throw new ArgumentNullException(nameof(items));
            }

            foreach (var item in items)
            {
                self.Set(item);
            }
        }
    }
}
