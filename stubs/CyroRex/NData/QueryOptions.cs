// Stand-in for the maker's CyroRex.NData query options: a query whose parameters come from its filter.
using System.Collections.Generic;

namespace CyroRex.NData
{
    public abstract class QueryOptions<T, TFilter> : IQueryOptions<T>
        where TFilter : QueryFilter<T>, new()
    {
        public TFilter Filter { get; set; } = new TFilter();

        public IEnumerable<KeyValuePair<string, string>> GetParameters()
        {
            return Filter?.GetParameters() ?? new KeyValuePair<string, string>[0];
        }
    }
}
