/*
 * Empties all three caches of a store in one call: models, then query results, then query counts.
 */
using CyroRex.Data;

namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    static class DataStoreCachingExtensions
    {
        public static void ClearAll<TKey, TModel>(this IDataStoreCaching<TKey, TModel> self) where TModel : class, IModel<TKey>
        {
            self.Model.Clear();
            self.QueryResult.Clear();
            self.QueryCountResult.Clear();
        }
    }
}
