/*
 * Turns an API result DTO into a model QueryResult by mapping each item through the factory and
 * keeping the DTO's total count.
 */
using CyroRex.Data.Querying;
using CyroRex.NData;
using CyroRex.Portos.API.Core.DTOs.Queries;
using System;
using System.Linq;

namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    internal static class QueryResultDtoExtensions
    {
        public static QueryResult<TModel> ToQueryResult<TDto, TModel>(this QueryResultDto<TDto> queryResultDto, IQueryOptions<TModel> query, Func<TDto, TModel> factory) where TModel : class
        {
            if (queryResultDto == null)
            {
                throw new ArgumentNullException(nameof(queryResultDto));
            }
            if (factory == null)
            {
                throw new ArgumentNullException(nameof(factory));
            }

            // ToArray runs the factory for every item at once, so mapping errors surface here. The
            // query is not checked and is passed on as given.
            var items = queryResultDto.Items.Select(factory).ToArray();
            var queryResult = new QueryResult<TModel>(query, items, queryResultDto.TotalCount);
            return queryResult;
        }
    }
}
