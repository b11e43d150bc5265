/*
 * Declares the cache contracts a data store uses: a per-model cache keyed by id, a cache of query
 * results keyed by string, and a cache of query count results, grouped under IDataStoreCaching,
 * plus a converter between ids and their string form.
 */
using CyroRex.Data;
using CyroRex.Data.Querying;
using CyroRex.NData;
using CyroRex.Reflection;
using System;

namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    public interface IDataStoreCaching<TKey, TModel>
        where TModel : class, IModel<TKey>
    {
        IDataStoreModelCacheService<TKey, TModel> Model { get; }
        IDataStoreQueryResultCacheService<TKey, TModel> QueryResult { get; }
        IDataStoreQueryCountResultCacheService QueryCountResult { get; }
    }

    public interface IModelIdToStringConverter<TKey>
    {
        string Convert(TKey key);
        TKey ConvertBack(string key);
    }



    public interface IDataStoreModelCacheService<TKey, TModel>
        where TModel : class, IModel<TKey>
    {
        bool TryGet(TKey key, out TModel value);
        /// <summary>
        /// Set takes only the model, so the cache key is taken from the model rather than passed
        /// in.
        /// </summary>
        void Set(TModel value);
        bool TryRemove(TKey key, out TModel value);
        void Clear();
    }

    public interface IDataStoreQueryResultCacheService<TKey, TModel> : ICacheService<string, QueryResult<TModel>>
        where TModel : class, IModel<TKey>
    {
        int RemoveResultsWithModelId(TKey modelId);
    }

    public interface IDataStoreQueryCountResultCacheService : ICacheService<string, QueryCountResult>
    {
    }
}
