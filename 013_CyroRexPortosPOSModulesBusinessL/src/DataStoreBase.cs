/*
 * Gives concrete stores a fixed pattern for reading and writing models through caller-supplied
 * delegates. Reads check the query-result or model cache first and call the delegate only on a
 * miss. Writes always call the delegate, then update the cache and raise both a resource-changed
 * notification and a store-changed event. Reads, creates and updates return what DeepClone gives
 * rather than the cached instance, while delete returns the delegate's own result. Caching,
 * SetQueryResult, SetModel, RemoveModel and the two raise methods come from the base class chain.
 */
using Microsoft.Extensions.Logging;
using CyroRex.Data;
using CyroRex.Data.Querying;
using CyroRex.mPOS.Core.Events;
using CyroRex.NData;
using CyroRex.Portos.POS.Infrastructure.Services;
using Prism.Events;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    internal abstract class DataStoreBase<TModel> : NotificationDataStoreBase<TModel> where TModel : class, IModel<string>, IDeepCloneable<TModel>
    {
        /// <summary>
        /// Each delegate is the store-specific backend call; the helpers below wrap it with cache
        /// handling and events.
        /// </summary>
        protected delegate Task<TModel> CreateAsyncDelegate<TContext>(TContext context, CancellationToken cancellationToken) where TContext : class, IModel<string>;
        protected delegate Task<TModel> DeleteByIdAsyncDelegate(string key, CancellationToken cancellationToken);
        protected delegate Task<QueryResult<TModel>> GetAllAsyncDelegate<TQuery>(TQuery query, CancellationToken cancellationToken) where TQuery : CyroRex.NData.IQueryOptions<TModel>;
        protected delegate Task<TModel> GetByIdAsyncDelegate(string key, CancellationToken cancellationToken);
        protected delegate Task<TModel> UpdateOrCreateAsyncDelegate<TContext>(TContext context, CancellationToken cancellationToken) where TContext : class, IModel<string>;

        public DataStoreBase(NotificationDataStoreOptions options, IResourceNotificationClient notificationClient, IAuthManager authManager, IEventAggregator eventAggregator, ILoggerFactory loggerFactory) : base(options, notificationClient, authManager, eventAggregator, loggerFactory) { }

        protected async Task<QueryResult<TModel>> GetAllAsync<TQuery>(TQuery query, GetAllAsyncDelegate<TQuery> getAllDelegate, CancellationToken cancellationToken) where TQuery : CyroRex.NData.IQueryOptions<TModel>
        {
            if (getAllDelegate == null)
            {
                throw new ArgumentNullException(nameof(getAllDelegate));
            }

            // Cancellation is checked before the cache lookup, so a cancelled token throws even
            // when the result is cached.
            cancellationToken.ThrowIfCancellationRequested();

            var qs = GetQueryString(query);
            // The cache key is the query string of the query, so two queries that render to the
            // same string share one entry.
            if (!Caching!.QueryResult.TryGet(qs, out var queryResult))
            {
                queryResult = await getAllDelegate(query, cancellationToken).ConfigureAwait(false);

                SetQueryResult(qs, queryResult);
                logger.LogDebug("Getting {count} {model} resource(s) from API based on query: {query}", queryResult.Count, typeof(TModel).Name, qs);
            }
            else
            {
                logger.LogDebug("Getting {count} {model} *cached* resource(s) based on query: {query}", queryResult.Count, typeof(TModel).Name, qs);
            }

            // Both the hit path and the miss path clone, so the caller never gets the object
            // stored under qs.
            queryResult = queryResult.DeepClone();

            return queryResult;
        }

        protected async Task<TModel?> GetByIdAsync(string key, GetByIdAsyncDelegate getByIdDelegate, CancellationToken cancellationToken)
        {
            if (getByIdDelegate == null)
            {
                throw new ArgumentNullException(nameof(getByIdDelegate));
            }

            // A null from the delegate is not cached, so an unknown key goes back to the delegate
            // on every call, and the method returns null.
            if (!Caching!.Model.TryGet(key, out var model))
            {
                model = await getByIdDelegate(key, cancellationToken).ConfigureAwait(false);
                if (model != null)
                {
                    Caching!.Model.Set(model);
                }
            }

            var result = model?.DeepClone();
            return result;
        }

        protected async Task<TModel> CreateAsync<TContext>(TContext context, CreateAsyncDelegate<TContext> createDelegate, CancellationToken cancellationToken) where TContext : class, IModel<string>
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }
            if (createDelegate == null)
            {
                throw new ArgumentNullException(nameof(createDelegate));
            }

            // A null return throws InvalidOperationException before the cache is touched or any
            // event is raised.
            var model = await createDelegate(context, cancellationToken).ConfigureAwait(false);
            if (model == null)
            {
                throw new InvalidOperationException("Create resulted in null value.");
            }

            var newValue = model.DeepClone();

            SetModel(model);

            // Both events fire after SetModel has run: the resource notification first, then the
            // store change event.
            RaiseResourceChangedNotificationEvent(ResourceChangeAction.Create, newValue);
            RaiseChanged(DataStoreChangeAction.Create, newValue);

            return newValue;
        }

        protected async Task<TModel> UpdateOrCreateAsync<TContext>(TContext context, UpdateOrCreateAsyncDelegate<TContext> updateOrCreateDelegate, CancellationToken cancellationToken) where TContext : class, IModel<string>
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }
            if (updateOrCreateDelegate == null)
            {
                throw new ArgumentNullException(nameof(updateOrCreateDelegate));
            }

            // The delegate's return decides which model is cached and announced; the context
            // itself is never stored.
            var model = await updateOrCreateDelegate(context, cancellationToken).ConfigureAwait(false);
            if (model == null)
            {
                throw new InvalidOperationException("Create or update resulted in null value.");
            }

            var newValue = model.DeepClone();

            // As in create, the delegate's own instance is cached, and the clone is returned and
            // sent to listeners.
            SetModel(model);

            // The action is reported as Update even when the delegate created the record.
            RaiseResourceChangedNotificationEvent(ResourceChangeAction.Update, newValue);
            RaiseChanged(DataStoreChangeAction.Update, newValue);

            return newValue;
        }

        protected async Task<TModel?> DeleteByIdAsync(string key, DeleteByIdAsyncDelegate deleteByIdDelegate, CancellationToken cancellationToken)
        {
            if (deleteByIdDelegate == null)
            {
                throw new ArgumentNullException(nameof(deleteByIdDelegate));
            }

            // A null result means nothing was deleted: the cache is left alone, no event fires and
            // null is returned.
            var returnResult = await deleteByIdDelegate(key, cancellationToken).ConfigureAwait(false);
            if (returnResult != null)
            {
                // The returned model is announced as is, without a clone, after its key leaves the
                // cache.
                RemoveModel(key);

                RaiseResourceChangedNotificationEvent(ResourceChangeAction.Delete, returnResult);
                RaiseChanged(DataStoreChangeAction.Delete, returnResult);

                return returnResult;
            }

            return default;
        }
    }
}
