// Stand-in for the maker's CyroRex.NData.IQueryOptions<T>: the options of a query for models of type T.
using System.Collections.Generic;

namespace CyroRex.NData
{
    public interface IQueryOptions<T>
    {
        /// <summary>
        /// The parameters the query sends, one per filter value that is set, as name and text.
        /// </summary>
        IEnumerable<KeyValuePair<string, string>> GetParameters();
    }
}
