/*
 * Queries orders, processes a batch described by a ProcessOrdersContext, and sets one order's
 * status by its id. Every call is asynchronous and takes a cancellation token.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using CyroRex.mPOS.Core.Models;
    using CyroRex.mPOS.Core.Models.Queries;

    public interface IOrderManager
    {
        Task<IReadOnlyList<Order>> GetAllAsync(OrderQuery query, CancellationToken cancellationToken);

        Task<IReadOnlyList<Order>> ProcessAsync(ProcessOrdersContext context, CancellationToken cancellationToken);

        Task<Order> SetOrderStatusAsync(string orderId, OrderStatus orderStatus, CancellationToken cancellationToken);
    }
}
