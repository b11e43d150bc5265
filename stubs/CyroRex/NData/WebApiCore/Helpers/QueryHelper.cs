// Stand-in for the maker's CyroRex.NData.WebApiCore.Helpers.QueryHelper: a query's options as a URL query string.
using System;
using System.Linq;

namespace CyroRex.NData.WebApiCore.Helpers
{
    public static class QueryHelper
    {
        /// <summary>
        /// Writes the parameters as name=value pairs joined by '&amp;', both parts URL-escaped.
        /// </summary>
        public static string ToQueryString<T>(IQueryOptions<T> query, QueryOptionsStringSerializationOptions options)
        {
            if (query == null)
                throw new ArgumentNullException(nameof(query));
            if (options == null)
                throw new ArgumentNullException(nameof(options));

            var parameters = query.GetParameters();
            if (options.SortParameters)
            {
                parameters = options.Sort.Format == SortOptionsSerializationFormat.SortDescending
                    ? parameters.OrderByDescending(p => p.Key, StringComparer.Ordinal)
                    : parameters.OrderBy(p => p.Key, StringComparer.Ordinal);
            }

            return string.Join("&", parameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
        }
    }
}
