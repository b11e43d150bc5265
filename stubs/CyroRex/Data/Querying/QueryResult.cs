// Stand-in for the maker's CyroRex.Data.Querying.QueryResult<T>: the items and total count a query returned.
using System.Collections.Generic;
using System.Linq;
using CyroRex.NData;

namespace CyroRex.Data.Querying
{
    public class QueryResult<T>
    {
        public QueryResult(IQueryOptions<T> query, IEnumerable<T> items, long? totalCount)
        {
            Query = query;
            Items = (items ?? Enumerable.Empty<T>()).ToArray();
            TotalCount = totalCount;
        }

        public IQueryOptions<T> Query { get; }

        public IReadOnlyList<T> Items { get; }

        /// <summary>
        /// The number of items returned.
        /// </summary>
        public int Count => Items.Count;

        /// <summary>
        /// The number of all models the query matches, beyond any page; null when not known.
        /// </summary>
        public long? TotalCount { get; }
    }
}
