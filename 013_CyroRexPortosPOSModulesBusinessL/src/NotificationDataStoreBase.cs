/*
 * Keeps an in-memory cache of models for one named resource consistent with server change
 * notifications, and turns those notifications into local change events. The constructor follows
 * the notification client's connection state. Each connection change clears the cache, cancels any
 * pending subscribe loop and drops the current subscription token; when connected, it starts a
 * background loop that retries subscribing until it gets a token. Caching is switched on only
 * while the client is connected and holds a live token, so every token change recomputes that
 * flag. Incoming notifications store or evict cached models, then publish through the event
 * aggregator and the Changed event, while derived stores use the protected cache and raise helpers
 * and two virtual hooks.
 */
namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;
	using Microsoft.Extensions.Logging;
	using CyroRex.Data;
	using CyroRex.Data.Querying;
	using CyroRex.Portos.POS.Infrastructure.Services;
	using CyroRex.NData;
	using CyroRex.Collections.Extensions;
	using CyroRex.mPOS.Core.Events;
	using CyroRex.mPOS.Core.Interfaces;
	using CyroRex.mPOS.Core.Models.Security;
	using CyroRex.NData.WebApiCore.Helpers;
	using CyroRex.Portos.POS.Infrastructure.Events;
	using CyroRex.Portos.POS.Infrastructure.Extensions;
	using Prism.Events;

	/// <summary>
	/// TModel is a reference type keyed by string ids, which is what lets the remove helpers and
	/// RemoveResultsWithModelId work on plain string keys.
	/// </summary>
	internal abstract class NotificationDataStoreBase<TModel>
		where TModel : class, IModel<string>
	{
		private readonly IEventAggregator eventAggregator;
		protected readonly IAuthManager authManager;
		protected readonly ILogger logger;
		/// <summary>
		/// Written only through the ResourceChangedSubscription property, so the caching flag is
		/// recomputed whenever the token changes.
		/// </summary>
		private IResourceChangedSubscriptionToken resourceChangedSubscription;
		/// <summary>
		/// Belongs to the subscribe loop that is currently running, and is replaced on every
		/// connection change.
		/// </summary>
		private CancellationTokenSource subscriptionCancellation;

		/// <summary>
		/// Raised after the OnChanged hook has run, so derived classes see a change before outside
		/// subscribers do.
		/// </summary>
		public event EventHandler<DataStoreChanged> Changed;

		public NotificationDataStoreBase(NotificationDataStoreOptions options, IResourceNotificationClient notificationClient, IAuthManager authManager, IEventAggregator eventAggregator, ILoggerFactory loggerFactory)
		{
			if (options == null) throw new ArgumentNullException(nameof(options));
			if (!ResourceNamesValidator.IsValid(options.ResourceName)) throw new ArgumentException("Invalid resource name.", nameof(options));

			this.ResourceName = options.ResourceName;

			if (loggerFactory == null) throw new ArgumentNullException(nameof(loggerFactory));
			this.logger = loggerFactory.CreateLogger<NotificationDataStoreBase<TModel>>();

			// The subscribe loop waits this long before each attempt, including the first one.
			this.SubscriptionRetryInterval = TimeSpan.FromSeconds(10);

			this.authManager = authManager ?? throw new ArgumentNullException(nameof(authManager));
			this.NotificationClient = notificationClient ?? throw new ArgumentNullException(nameof(notificationClient));
			this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));

			var memoryCache = new MemoryDataStoreCaching<TModel>(options.Caching);
			// The memory cache is wrapped so it can be switched off while no live subscription
			// exists.
			this.Caching = new EnablableDataStoreCaching<TModel>(memoryCache);

			notificationClient.IsConnectedChanged += this.OnNotificationClientIsConnectedChanged;
			// Calling the handler with the current state makes a client that is already connected
			// start subscribing at once.
			this.OnNotificationClientIsConnectedChanged(notificationClient.IsConnected);
		}

		protected string ResourceName { get; }
		protected virtual TimeSpan SubscriptionRetryInterval { get; }
		public virtual EnablableDataStoreCaching<string, TModel> Caching { get; }
		protected IResourceNotificationClient NotificationClient { get; }
		/// <summary>
		/// The setter reacts only when the reference actually changes, and then recomputes whether
		/// caching is enabled.
		/// </summary>
		private IResourceChangedSubscriptionToken ResourceChangedSubscription
		{
			get => this.resourceChangedSubscription;
			set
			{
				var old = this.resourceChangedSubscription;
				if (value != old)
				{
					this.resourceChangedSubscription = value;
					this.OnResourceChangedSubscriptionChanged(value, old);
				}
			}
		}

		/// <summary>
		/// Serializes the query with sorted parameters and ascending sort format, and the result is
		/// the key used by SetQueryResult and SetQueryCountResult.
		/// </summary>
		protected string GetQueryString(IQueryOptions<TModel> query)
		{
			var options = new QueryOptionsStringSerializationOptions()
			{
				SortParameters = true,
			};
			options.Sort.Format = SortOptionsSerializationFormat.SortAscending;

			return QueryHelper.ToQueryString(query, options);
		}

		protected void SetModel(TModel model)
		{
			if (model == null) throw new ArgumentNullException(nameof(model));
			this.SetModels(new[] { model });
		}

		/// <summary>
		/// Every cached query result and count is cleared after storing, because any stored model
		/// may change which items a cached query returns or how many it counts.
		/// </summary>
		protected void SetModels(IEnumerable<TModel> models)
		{
			if (models == null) throw new ArgumentNullException(nameof(models));

			foreach (var model in models)
			{
				this.Caching.Model.Set(model);
			}

			this.Caching.QueryResult.Clear();
			this.Caching.QueryCountResult.Clear();
		}

		/// <summary>
		/// Only this query's entries are written, leaving other cached queries intact. Each item is
		/// also cached by id, and the count is derived from the result, so a later count request
		/// for the same string can be answered from the cache.
		/// </summary>
		protected void SetQueryResult(string queryString, QueryResult<TModel> queryResult)
		{
			if (queryResult == null) throw new ArgumentNullException(nameof(queryResult));

			this.Caching.QueryResult.Set(queryString, queryResult);

			for (int i = 0; i < queryResult.Items.Count; i++)
			{
				var model = queryResult.Items[i];
				this.Caching.Model.Set(model);
			}

			var countResult = QueryCountResult.Create(queryResult);
			this.Caching.QueryCountResult.Set(queryString, countResult);
		}

		protected void SetQueryCountResult(string queryString, QueryCountResult queryCountResult)
		{
			this.Caching.QueryCountResult.Set(queryString, queryCountResult);
		}

		protected void RemoveModel(string key)
		{
			this.RemoveModels(new[] { key });
		}

		protected void RemoveModels(IEnumerable<string> keys)
		{
			// The sequence is materialized once, so the overload can enumerate it and read Count.
			// A null argument passes through to that overload, which rejects it.
			this.RemoveModels(keys?.ToReadOnlyCollection());
		}

		protected void RemoveModels(ICollection<string> keys)
		{
			if (keys == null) throw new ArgumentNullException(nameof(keys));

			// Each key is evicted from the model cache, along with every cached query result that
			// contains it.
			foreach (var key in keys)
			{
				this.Caching.Model.TryRemove(key, out var value);
				this.Caching.QueryResult.RemoveResultsWithModelId(key);
			}

			// Counts cannot be tied to ids, so all of them are dropped. An empty key collection
			// leaves the cache untouched.
			if (keys.Count > 0)
			{
				this.Caching.QueryCountResult.Clear();
			}
		}

		protected void ClearCache()
		{
			this.Caching.ClearAll();
		}

		protected void RaiseChanged(DataStoreChanged args)
		{
			this.OnChanged(args);
			this.Changed?.Invoke(this, args);
		}

		protected virtual void OnChanged(DataStoreChanged e)
		{
		}

		protected void RaiseChanged(DataStoreChangeAction action, TModel model)
		{
			// The cast throws InvalidCastException if the current identity does not implement
			// IPortosIdentity; the same applies to the two overloads below.
			var user = ((IPortosIdentity)this.authManager.User.Identity).ToUserIdentity();
			this.RaiseChanged(user, action, model);
		}

		protected void RaiseChanged(DataStoreChangeAction action, IReadOnlyList<TModel> models)
		{
			var user = ((IPortosIdentity)this.authManager.User.Identity).ToUserIdentity();
			this.RaiseChanged(user, action, models);
		}

		protected void RaiseChanged(DataStoreChangeAction action, IReadOnlyList<ResourceInfo> resourceInfo)
		{
			var user = ((IPortosIdentity)this.authManager.User.Identity).ToUserIdentity();
			this.RaiseChanged(user, action, resourceInfo);
		}

		protected void RaiseChanged(UserIdentity user, DataStoreChangeAction action, TModel model)
		{
			if (model == null) throw new ArgumentNullException(nameof(model));
			this.RaiseChanged(user, action, new[] { model });
		}

		protected void RaiseChanged(UserIdentity user, DataStoreChangeAction action, IReadOnlyList<TModel> models)
		{
			// Each model is cast to IModel<string> to fit the list type that
			// DataStoreChanged.Create takes.
			var modelValues = models.Select(i => (IModel<string>)i).ToList();
			var args = DataStoreChanged.Create(this.ResourceName, user, action, modelValues);
			this.RaiseChanged(args);
		}

		protected void RaiseChanged(UserIdentity user, DataStoreChangeAction action, IReadOnlyList<ResourceInfo> resourceInfo)
		{
			var args = new DataStoreChanged(this.ResourceName, user, action, resourceInfo);
			this.RaiseChanged(args);
		}

		/// <summary>
		/// Wraps one local change in the same notification shape the server sends, carrying both
		/// its ResourceInfo and the model.
		/// </summary>
		protected void RaiseResourceChangedNotificationEvent(ResourceChangeAction action, TModel model)
		{
			if (model == null) throw new ArgumentNullException(nameof(model));

			var user = ((IPortosIdentity)this.authManager.User.Identity).ToUserIdentity();
			var resourceInfo = ResourceInfo.Create(this.ResourceName, model);
			var resourceInfos = new[] { resourceInfo }.ToReadOnlyCollection();
			var models = new[] { model }.ToReadOnlyCollection();

			var notification = new ResourceChangedNotification<TModel>(this.ResourceName, user, action, resourceInfos, models);
			this.RaiseResourceChangedNotificationEvent(notification);
		}

		protected void RaiseResourceChangedNotificationEvent(ResourceChangedNotification<TModel> notification)
		{
			// The event type is per TModel, so subscribers receive only notifications for this
			// model type.
			var evnt = this.eventAggregator.GetEvent<ResourceChangedNotificationEvent<TModel>>();
			evnt.Publish(notification);
		}

		private Task SubscribeResourceChangedAsync(CancellationToken cancellationToken)
			=> this.SubscribeResourceChangedAsync(this.SubscriptionRetryInterval, cancellationToken);

		private async Task SubscribeResourceChangedAsync(TimeSpan retryInterval, CancellationToken cancellationToken)
		{
			// Clearing the token first keeps caching disabled while the subscription is pending.
			this.ResourceChangedSubscription = null;

			var subscriptionRequest = new ResourceChangedSubscriptionRequest<TModel>(this.ResourceName, this.OnNotification);
			while (true)
			{
				// If cancellation happens during the delay, the delay throws and the loop ends by
				// exception.
				await Task.Delay(retryInterval, cancellationToken).ConfigureAwait(false);

				var subscription = await this.NotificationClient.SubscribeResourceChangedAsync(subscriptionRequest, cancellationToken).ConfigureAwait(false);
				// A token obtained after cancellation is unsubscribed at once, so it does not
				// outlive the connection it was requested for.
				if (cancellationToken.IsCancellationRequested)
				{
					if (subscription != null) await subscription.UnsubscribeAsync(CancellationToken.None).ConfigureAwait(false);
					return;
				}

				// Assigning through the property recomputes the caching flag.
				this.ResourceChangedSubscription = subscription;
				// A null token means the attempt failed, so the loop waits another interval. It
				// ends only on success or cancellation, and it is cancelled whenever the
				// connection state changes.
				if (this.ResourceChangedSubscription != null) break;
			}
		}

		/// <summary>
		/// Called by the notification client for each change to this resource.
		/// </summary>
		private void OnNotification(ResourceChangedNotification<TModel> notification)
		{
			if (notification == null) throw new ArgumentNullException(nameof(notification));

			var token = this.ResourceChangedSubscription;
			// Both a missing token and a requested unsubscribe give a non-false value and return
			// here. Notifications that arrive while no live subscription exists are therefore
			// ignored.
			if (token?.IsUnsubscribeRequested != false) return;

			this.logger.LogDebug("Notification received for {resourceName} resource. Action = {resourceAction}; user = {userName}@{deviceName}", notification.ResourceName, notification.ResourceAction, notification.User.UserName, notification.User.DeviceName);

			// Full resources are stored for Created and Updated, but removed for Deleted. When
			// only ResourceInfo ids arrive, the cached copies are evicted so the next read fetches
			// them again. With neither, the whole cache is cleared and no event is raised.
			switch (notification.ResourceAction)
			{
				case ResourceChangeAction.Created:
					if (notification.Resources != null)
					{
						this.SetModels(notification.Resources);
						this.RaiseResourceChangedNotificationEvent(notification);
						this.RaiseChanged(notification.User, DataStoreChangeAction.Created, notification.Resources);
					}
					else if (notification.ResourceInfo != null)
					{
						var removeids = notification.ResourceInfo.Select(i => i.Id);
						this.RemoveModels(removeids);
						this.RaiseResourceChangedNotificationEvent(notification);
						this.RaiseChanged(notification.User, DataStoreChangeAction.Created, notification.ResourceInfo);
					}
					else
					{
						this.ClearCache();
					}
					break;
				case ResourceChangeAction.Updated:
					if (notification.Resources != null)
					{
						this.SetModels(notification.Resources);
						this.RaiseResourceChangedNotificationEvent(notification);
						this.RaiseChanged(notification.User, DataStoreChangeAction.Updated, notification.Resources);
					}
					else if (notification.ResourceInfo != null)
					{
						var removeids = notification.ResourceInfo.Select(i => i.Id);
						this.RemoveModels(removeids);
						this.RaiseResourceChangedNotificationEvent(notification);
						this.RaiseChanged(notification.User, DataStoreChangeAction.Updated, notification.ResourceInfo);
					}
					else
					{
						this.ClearCache();
					}
					break;
				case ResourceChangeAction.Deleted:
					if (notification.Resources != null)
					{
						var removeids = notification.Resources.Select(i => i.GetId());
						this.RemoveModels(removeids);
						this.RaiseResourceChangedNotificationEvent(notification);
						this.RaiseChanged(notification.User, DataStoreChangeAction.Deleted, notification.Resources);
					}
					else if (notification.ResourceInfo != null)
					{
						var removeids = notification.ResourceInfo.Select(i => i.Id);
						this.RemoveModels(removeids);
						this.RaiseResourceChangedNotificationEvent(notification);
						this.RaiseChanged(notification.User, DataStoreChangeAction.Deleted, notification.ResourceInfo);
					}
					else
					{
						this.ClearCache();
					}
					break;
				// An unknown action throws here, so OnResourceNotification is not called for it.
				default: throw new NotImplementedException("Unexpected resource notification action value.");
			}

			// Runs after cache updates and events for every handled action, including the
			// clear-only case.
			this.OnResourceNotification(notification);
		}

		protected virtual void OnResourceNotification(ResourceChangedNotification<TModel> notification)
		{
		}

		private void UpdateCachingEnabled()
		{
			var token = this.ResourceChangedSubscription;
			// For example, while connected with the retry loop still waiting, the token is null,
			// so caching stays off until a subscription succeeds.
			var enabled = this.NotificationClient.IsConnected && token != null && !token.IsUnsubscribeRequested;

			this.Caching.Enabled = enabled;
		}

		private void OnNotificationClientIsConnectedChanged(bool isConnected)
		{
			// When connection is connected or disconnected, we must clear
			// the cache, since notifications could be missed in the time
			// between after disconnection and before subscribing again.
			this.ClearCache();

			this.UpdateCachingEnabled();

			// The previous loop is cancelled before a new one can start, so at most one loop keeps
			// running.
			this.subscriptionCancellation?.Cancel();
			this.subscriptionCancellation = null;

			// The old token is unsubscribed in the background without waiting for it, and the
			// field is nulled so caching stays off.
			var token = this.ResourceChangedSubscription;
			if (token != null)
			{
				// NOTE: eliminate possible deadlocks.
				Task.Run(() => token.UnsubscribeAsync(CancellationToken.None));

				this.ResourceChangedSubscription = null;
			}

			if (isConnected)
			{
				// Each connection gets its own source. The task captures this local source, so
				// replacing the field later does not change the token this loop watches.
				var cancellation = new CancellationTokenSource();
				this.subscriptionCancellation = cancellation;
				Task.Run(() => this.SubscribeResourceChangedAsync(cancellation.Token));
			}
		}

		/// <summary>
		/// Every token change, including a change to null, recomputes the caching flag.
		/// </summary>
		private void OnResourceChangedSubscriptionChanged(IResourceChangedSubscriptionToken value, IResourceChangedSubscriptionToken oldValue)
			=> this.UpdateCachingEnabled();
	}
}
