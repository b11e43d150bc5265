/*
 * Groups the three cache services a data store uses behind a single object: one for single models,
 * one for query results and one for query counts. The constructor rejects a null for any of them,
 * so the properties are never null afterward. The string-keyed subclass only fixes the key type.
 */
using CyroRex.Data;
using System;

namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    public class DataStoreCaching<TKey, TModel> : IDataStoreCaching<TKey, TModel> where TModel : class, IModel<TKey>
    {
        public DataStoreCaching(
            IDataStoreModelCacheService<TKey, TModel> modelCacheService,
            IDataStoreQueryResultCacheService<TKey, TModel> queryResultCacheService,
            IDataStoreQueryCountResultCacheService queryCountResultCacheService)
        {
            Model = modelCacheService ?? throw new ArgumentNullException(nameof(modelCacheService));
            QueryResult = queryResultCacheService ?? throw new ArgumentNullException(nameof(queryResultCacheService));
            QueryCountResult = queryCountResultCacheService ?? throw new ArgumentNullException(nameof(queryCountResultCacheService));
        }

        /// <summary>
        /// These are fixed at construction; the enablable wrapper switches between whole instances
        /// of this class rather than changing its properties.
        /// </summary>
        public IDataStoreModelCacheService<TKey, TModel> Model { get; }
        public IDataStoreQueryResultCacheService<TKey, TModel> QueryResult { get; }
        public IDataStoreQueryCountResultCacheService QueryCountResult { get; }
    }

    public class DataStoreCaching<TModel> : DataStoreCaching<string, TModel> where TModel : class, IModel<string>
    {
        public DataStoreCaching(
            IDataStoreModelCacheService<string, TModel> modelCacheService,
            IDataStoreQueryResultCacheService<string, TModel> queryResultCacheService,
            IDataStoreQueryCountResultCacheService queryCountResultCacheService) : base(modelCacheService, queryResultCacheService, queryCountResultCacheService)
        {
        }
    }
}
