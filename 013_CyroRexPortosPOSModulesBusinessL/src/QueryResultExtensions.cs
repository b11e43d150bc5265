/*
 * Adds a DeepClone for query results that clones each item through its own DeepClone while reusing
 * the same Query object and TotalCount.
 */
using CyroRex.Data;
using CyroRex.Data.Querying;
using System;
using System.Linq;

namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    internal static class QueryResultExtensions
    {
        public static QueryResult<TModel> DeepClone<TModel>(this QueryResult<TModel> self) where TModel : class, IDeepCloneable<TModel>
        {
            if (self == null)
                throw new ArgumentNullException(nameof(self));

            // ToList builds all clones immediately.
            var clonedItems = self.Items.Select(i => i.DeepClone()).ToList();
            return new QueryResult<TModel>(self.Query, clonedItems, self.TotalCount);
        }
    }
}
