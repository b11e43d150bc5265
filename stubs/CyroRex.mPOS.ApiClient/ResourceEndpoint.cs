// Stand-in for the Portos API client's resource calls: list, get, create, update and delete one kind of resource on the in-memory server.
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyroRex.mPOS.Core.DTOs;
using CyroRex.NData;
using CyroRex.NData.WebApiCore.Helpers;
using CyroRex.Portos.API.Core.DTOs.Queries;

namespace CyroRex.mPOS.ApiClient
{
    internal sealed class ResourceEndpoint<TDto, TModel>
        where TDto : Dto<TDto, TModel>
        where TModel : class
    {
        public ResourceEndpoint(PortosApi api, string resourceName)
        {
            Api = api;
            ResourceName = resourceName;
        }

        public PortosApi Api { get; }

        public string ResourceName { get; }

        /// <summary>The resources whose model passes the query's filter.</summary>
        public Task<QueryResultDto<TDto>> GetAll<TFilter>(QueryOptions<TModel, TFilter> query, CancellationToken cancellationToken)
            where TFilter : QueryFilter<TModel>, new()
        {
            return GetAll(query, query?.Filter == null ? null : new Func<TModel, bool>(query.Filter.Filter), cancellationToken);
        }

        /// <summary>The resources whose model passes the filter, all of them for no filter.</summary>
        public Task<QueryResultDto<TDto>> GetAll(IQueryOptions<TModel> query, Func<TModel, bool> filter, CancellationToken cancellationToken)
        {
            var parameters = query == null ? string.Empty : QueryHelper.ToQueryString(query, new QueryOptionsStringSerializationOptions());
            var path = parameters.Length == 0 ? ResourceName : ResourceName + "?" + parameters;
            return Api.Send("GET", path, null, s =>
            {
                var items = s.Query<TDto>(ResourceName, d => filter == null || filter(d.ToModel()));
                return new QueryResultDto<TDto> { Items = items.ToList(), TotalCount = items.Length };
            }, cancellationToken);
        }

        /// <summary>The resource found by its Id or natural key; null when there is none.</summary>
        public Task<TDto> Get(string key, CancellationToken cancellationToken)
        {
            return Api.Send("GET", Path(key), null, s => s.Find<TDto>(ResourceName, key), cancellationToken);
        }

        public Task<TDto> Create(TDto dto, CancellationToken cancellationToken)
        {
            if (dto == null)
                throw new ArgumentNullException(nameof(dto));
            return Api.Send("POST", ResourceName, dto, s => s.Save<TDto>(Api.AccessToken, ResourceName, null, dto), cancellationToken);
        }

        /// <summary>Stores the resource under the key, creating it when the server has none; a null key takes the resource's own.</summary>
        public Task<TDto> Update(string key, TDto dto, CancellationToken cancellationToken)
        {
            if (dto == null)
                throw new ArgumentNullException(nameof(dto));
            return Api.Send("PUT", Path(key), dto, s => s.Save<TDto>(Api.AccessToken, ResourceName, key, dto), cancellationToken);
        }

        /// <summary>Removes the resource and gives it back; null when there is none.</summary>
        public Task<TDto> Delete(string key, CancellationToken cancellationToken)
        {
            return Api.Send("DELETE", Path(key), null, s => s.Remove<TDto>(Api.AccessToken, ResourceName, key), cancellationToken);
        }

        public string Path(string key) => ResourceName + "/" + Uri.EscapeDataString(key ?? string.Empty);
    }
}
