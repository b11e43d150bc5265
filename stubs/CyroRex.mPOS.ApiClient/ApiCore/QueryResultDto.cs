// Stand-in for the Portos API's query answer: the resources of one page and how many match in all.
using System.Collections.Generic;

namespace CyroRex.Portos.API.Core.DTOs.Queries
{
    public class QueryResultDto<TDto>
    {
        public List<TDto> Items { get; set; } = new List<TDto>();

        /// <summary>How many resources the query matches beyond this page; null when not counted.</summary>
        public long? TotalCount { get; set; }
    }
}
