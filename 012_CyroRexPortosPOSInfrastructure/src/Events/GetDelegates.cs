/*
 * Async fetch signatures for models keyed by string ids: get one without arguments, get one by id,
 * or get a batch from a list of ids, each cancellable.
 */
using CyroRex.Data;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CyroRex.Portos.POS.Infrastructure.Events
{
    public delegate Task<TModel> GetAsyncDelegate<TModel>(CancellationToken cancellationToken) where TModel : class, IModel<string>;
    public delegate Task<TModel> GetByIdAsyncDelegate<TModel>(string id, CancellationToken cancellationToken) where TModel : class, IModel<string>;
    public delegate Task<IReadOnlyList<TModel>> GetByIdBatchAsyncDelegate<TModel>(IReadOnlyList<string> id, CancellationToken cancellationToken) where TModel : class, IModel<string>;
}
