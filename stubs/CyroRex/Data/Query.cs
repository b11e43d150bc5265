// Stand-in for the maker's CyroRex.Data.Query<T>: a query compared by its parameters, usable as a key.
using System;
using CyroRex.NData;
using CyroRex.NData.WebApiCore.Helpers;

namespace CyroRex.Data
{
    public class Query<T> : IEquatable<Query<T>>
    {
        private readonly string queryString;

        /// <summary>
        /// Takes the options' parameters as they are now; later changes to the options do not
        /// change the query.
        /// </summary>
        public Query(IQueryOptions<T> options)
        {
            queryString = QueryHelper.ToQueryString(options, new QueryOptionsStringSerializationOptions { SortParameters = true });
        }

        public bool Equals(Query<T> other) => other != null && other.queryString == queryString;

        public override bool Equals(object obj) => Equals(obj as Query<T>);

        public override int GetHashCode() => queryString.GetHashCode();

        public override string ToString() => queryString;
    }
}
