/*
 * Holds the active user profiles fetched through the user manager in an observable list for
 * binding. List changes are re-raised through CollectionChanged. Loaded profiles are appended in
 * the order the manager returns them. A subscription to user change notifications lives until
 * Dispose. Callers must await EnsureDataLoaded before the list has any content.
 */
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Infrastructure.Events;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Binding;
using CyroRex.Validation;
using Prism.Events;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Close.Models
{
    internal sealed class UserNotificationAwareCollection : IUserNotificationAwareCollection
    {
        private bool disposedValue;

        private readonly ObservableCollection<UserProfile> data;
        private readonly IDisposable eventSubscription;

        private readonly IUserManager userManager;



        public UserNotificationAwareCollection(
            IUserManager userManager,
            IEventAggregator eventAggregator)
        {
            // A missing manager fails here rather than later, inside the load task.
            this.userManager = userManager ?? throw new ArgumentNullException(nameof(userManager));

            data = new ObservableCollection<UserProfile>();
            data.CollectionChanged += OnDataCollectionChanged;

            // Loading is deferred: this only stores the delegate, and EnsureDataLoaded triggers
            // it.
            LoadDataTask = new NotificationTask<System.Collections.Generic.IReadOnlyList<UserProfile>>(ReloadDataAsync);
            LoadDataTask.ValueLoaded += OnDataLoaded;

            eventSubscription = eventAggregator
                .GetEvent<ResourceChangedNotificationEvent<UserProfile>>()
                .Subscribe(OnUserDataStoreChanged);
        }

        private NotificationTask<System.Collections.Generic.IReadOnlyList<UserProfile>> LoadDataTask { get; }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public System.Collections.Generic.IReadOnlyList<UserProfile> GetItems()
        {
            // The wrapper is read-only for callers but reflects later additions to the list.
            return new ReadOnlyCollection<UserProfile>(data);
        }

        public ICollectionView CreateDefaultView()
        {
            // The view returned is the shared WPF default view for this list, not a fresh one per
            // call.
            return CollectionViewSource.GetDefaultView(data);
        }

        private void OnDataCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Handlers receive the inner collection as sender.
            CollectionChanged?.Invoke(sender, e);
        }

        private void OnDataLoaded(object sender, System.Collections.Generic.IReadOnlyList<UserProfile> data)
        {
            // Unlike the payment type list, this one applies no sorting. New items also go after
            // any already present.
            this.data.AddRange(data);
        }

        private void OnUserDataStoreChanged(ResourceChangedNotification<UserProfile> e)
        {

        }

        private Task<System.Collections.Generic.IReadOnlyList<UserProfile>> ReloadDataAsync(CancellationToken cancellationToken)
        {
            return userManager.GetAllActiveAsync(cancellationToken);
        }

        public Task EnsureDataLoaded()
        {
            // The returned task completes when the refresh does, so awaiting it means the result
            // has been handed to OnDataLoaded.
            return LoadDataTask.RefreshAsync(runOnCompleted: false);
        }

        private void Dispose(bool disposing)
        {
            // Repeated Dispose calls are ignored after the first.
            if (!disposedValue)
            {
                if (disposing)
                {
                    eventSubscription.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }

}
