/*
 * Holds the item count and optional total count of a query without its items. Create copies both
 * numbers from a query result and rejects null.
 */
using CyroRex.Data;
using CyroRex.Data.Querying;
using System;
using System.Linq;

namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    public class QueryCountResult
    {
        public QueryCountResult(long count, long? totalCount)
        {
            Count = count;
            TotalCount = totalCount;
        }

        public long Count { get; }
        public long? TotalCount { get; }

        public static QueryCountResult Create<T>(QueryResult<T> queryResult) where T : class
        {
            if (queryResult == null)
            {
                throw new ArgumentNullException(nameof(queryResult));
            }
            return new QueryCountResult(queryResult.Count, queryResult.TotalCount);
        }
    }
}
