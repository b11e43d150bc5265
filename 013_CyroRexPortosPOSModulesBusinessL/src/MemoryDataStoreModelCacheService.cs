/*
 * Stores models in a string-keyed memory cache, turning each model id into a key through the
 * converter, and keeps a newer version over an older one. Set replaces an entry unless both the
 * incoming and the cached model are versioned and the incoming one is not strictly newer.
 */
using CyroRex.Data;
using CyroRex.mPOS.Core.Models;
using System;
using System.Text;

namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    public class MemoryDataStoreModelCacheService<TKey, TModel> : IDataStoreModelCacheService<TKey, TModel> where TModel : class, IModel<TKey>
    {
        private readonly MemoryCacheService<TModel> cache;
        private readonly IModelIdToStringConverter<TKey> modelIdConverter;

        public MemoryDataStoreModelCacheService(DataStoreModelMemoryCacheOptions options, IModelIdToStringConverter<TKey> modelIdConverter)
        {
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }

            // Only MaxSize is carried over from the store options.
            var memoryCacheOptions = new MemoryCacheServiceOptions() { MaxSize = options.MaxSize };
            cache = new MemoryCacheService<TModel>(memoryCacheOptions);
            this.modelIdConverter = modelIdConverter ?? throw new ArgumentNullException(nameof(modelIdConverter));
        }

        public void Set(TModel model)
        {
            SetIfNewer(model);
        }

        private bool SetIfNewer(TModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            var id = model.GetId();
            var key = modelIdConverter.Convert(id);

            // Example: with version 3 cached, an incoming 3 or 2 is dropped and an incoming 4
            // replaces it. A model without versioning, or a cached one without it, always
            // replaces.
            if (model is IVersionableObject newModel)
            {
                if (TryGet(key, out var existingModel))
                {
                    if (existingModel is IVersionableObject existingModel2)
                    {
                        if (!newModel.IsNewerThan(existingModel2))
                        {
                            return false;
                        }
                    }
                }
            }

            cache.Set(key, model);
            return true;
        }

        public bool TryGet(TKey key, out TModel value)
        {
            var storeKey = modelIdConverter.Convert(key);

            // The string overload lets SetIfNewer look up with a key it has already converted.
            return TryGet(storeKey, out value);
        }

        public bool TryGet(string key, out TModel value)
        {
            return cache.TryGet(key, out value);
        }

        public bool TryRemove(TKey key, out TModel value)
        {
            // Removal here does not touch cached query results that still list the model.
            var storeKey = modelIdConverter.Convert(key);

            return cache.TryRemove(storeKey, out value);
        }

        public void Clear()
        {
            cache.Clear();
        }
    }
}
