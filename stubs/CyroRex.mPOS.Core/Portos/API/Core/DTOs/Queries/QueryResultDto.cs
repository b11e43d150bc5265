// Stand-in for the product's CyroRex.Portos.API.Core.DTOs.Queries.QueryResultDto<T>: one page of a query's results as the server sends it.
using System.Collections.Generic;

namespace CyroRex.Portos.API.Core.DTOs.Queries
{
    public class QueryResultDto<T>
    {
        public List<T> Items { get; set; } = new List<T>();

        /// <summary>How many items the query matches beyond this page; null when not counted.</summary>
        public long? TotalCount { get; set; }
    }
}
