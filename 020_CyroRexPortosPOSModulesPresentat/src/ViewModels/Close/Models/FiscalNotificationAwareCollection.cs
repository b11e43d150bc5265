/*
 * Holds the list of Fiscal records in an observable collection, fills it from the fiscal manager
 * on demand and passes the inner collection's change notifications on to its own subscribers. The
 * constructor links the inner collection's changes to the public CollectionChanged event, wraps
 * the manager's GetAll call in a NotificationTask whose ValueLoaded results are appended to the
 * collection, and subscribes to Fiscal resource-change events through the event aggregator.
 * Callers await EnsureDataLoaded, then read either a read-only wrapper or the WPF default view,
 * both over the same inner collection. Dispose ends the aggregator subscription.
 */
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Infrastructure.Events;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Binding;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Close.Models
{
	///<summary>Defines <see cref="IFiscalNotificationAwareCollection"/></summary>
	internal sealed class FiscalNotificationAwareCollection : IFiscalNotificationAwareCollection
	{
		#region fields -----------------------------------------------------------------------------

		private bool disposedValue = false;
		private readonly ObservableCollection<Fiscal> data;
		private readonly IDisposable eventSubscription;
		private readonly IFiscalManager fiscalManager;

		#endregion

		#region events -----------------------------------------------------------------------------
		public event NotifyCollectionChangedEventHandler CollectionChanged;

		#endregion

		#region construction -----------------------------------------------------------------------

		///<summary>initializes a new instance of the <see cref="FiscalNotificationAwareCollection"/> class.</summary>
		public FiscalNotificationAwareCollection(IFiscalManager fiscalManager, IEventAggregator eventAggregator)
		{
			// Only the manager is null-checked; a null event aggregator fails at the GetEvent call
			// below instead.
			this.fiscalManager = fiscalManager ?? throw new ArgumentNullException(nameof(fiscalManager));

			data = new ObservableCollection<Fiscal>();
			// Linked before any load can run, so items added by OnDataLoaded already reach
			// CollectionChanged listeners.
			data.CollectionChanged += OnDataCollectionChanged;
			LoadDataTask = new NotificationTask<IReadOnlyList<Fiscal>>(ReloadDataAsync);
			// Loaded items arrive through this event, not through the task that EnsureDataLoaded
			// returns.
			LoadDataTask.ValueLoaded += OnDataLoaded;

			eventSubscription = eventAggregator.GetEvent<ResourceChangedNotificationEvent<Fiscal>>()
				.Subscribe(OnFiscalDataStoreChanged);
		}

		#endregion

		#region properties -------------------------------------------------------------------------

		private NotificationTask<IReadOnlyList<Fiscal>> LoadDataTask { get; }

		#endregion

		#region methods ----------------------------------------------------------------------------

		///<inheritdoc/>
		public IReadOnlyList<Fiscal> GetItems() => new ReadOnlyCollection<Fiscal>(data);

		///<summary>creates the default view of the items collection.</summary>
		public ICollectionView CreateDefaultView() => CollectionViewSource.GetDefaultView(data);

		private void OnDataCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// The original sender is forwarded, so subscribers receive the inner collection as
			// sender, not this wrapper.
			CollectionChanged?.Invoke(sender, e);
		}

		private void OnDataLoaded(object sender, IReadOnlyList<Fiscal> data)
		{
			// Items are appended, never replaced, so each ValueLoaded adds to whatever the
			// collection already holds.
			this.data.AddRange(data);
		}

		private void OnFiscalDataStoreChanged(ResourceChangedNotification<Fiscal> e)
		{
		}

		private async Task<IReadOnlyList<Fiscal>> ReloadDataAsync(CancellationToken cancellationToken)
		{
			return await fiscalManager.GetAll(cancellationToken).ConfigureAwait(false);
		}

		///<inheritdoc/>
		public Task EnsureDataLoaded() => LoadDataTask.RefreshAsync(false);

		#endregion

		#region disposing --------------------------------------------------------------------------

		private void Dispose(bool disposing)
		{
			// The flag turns repeated Dispose calls into no-ops.
			if (!disposedValue)
			{
				if (disposing)
				{
					// --- dispose managed state (managed objects)
					eventSubscription.Dispose();
				}

				disposedValue = true;
			}
		}

		///<summary>releases the managed and unmanaged resources used by the <see cref="FiscalNotificationAwareCollection"/>.</summary>
		public void Dispose()
		{
			// Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
