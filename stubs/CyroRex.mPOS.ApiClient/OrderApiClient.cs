// Stand-in for the Portos API client's order calls: the in-memory server keeps the orders of the tickets and records what it sends to the order endpoints.
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CyroRex.mPOS.Core.DTOs;
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Models.Queries;
using CyroRex.Portos.API.Core.DTOs.Queries;

namespace CyroRex.mPOS.ApiClient
{
    public class OrderApiClient
    {
        private readonly ResourceEndpoint<OrderDto, Order> endpoint;

        internal OrderApiClient(PortosApi api) => endpoint = new ResourceEndpoint<OrderDto, Order>(api, "orders");

        private PortosApi Api => endpoint.Api;

        public Task<QueryResultDto<OrderDto>> GetAll(OrderQuery query, CancellationToken cancellationToken) => endpoint.GetAll(query, cancellationToken);

        /// <summary>Sends the waiting orders the context names to their endpoints and gives them back processed.</summary>
        public async Task<IEnumerable<OrderDto>> Process(ProcessOrdersContext context, CancellationToken cancellationToken)
        {
            return await Api.Send("POST", "orders/process", context, s => s.ProcessOrders<OrderDto>(Api.AccessToken, context), cancellationToken).ConfigureAwait(false);
        }

        public Task<OrderDto> SetStatus(string orderId, OrderStatusContext context, CancellationToken cancellationToken)
        {
            return Api.Send("PUT", endpoint.Path(orderId) + "/status", context, s => s.SetOrderStatus<OrderDto>(Api.AccessToken, orderId, context), cancellationToken);
        }
    }
}
