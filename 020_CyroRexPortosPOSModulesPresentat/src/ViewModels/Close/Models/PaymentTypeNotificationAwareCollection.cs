/*
 * Holds the active payment types fetched through the payment type manager in an observable list
 * that views and other code bind to. The constructor wires up three paths: changes to the list are
 * forwarded through CollectionChanged, the load task's results are appended sorted by Number, and
 * a change-notification subscription is opened. Nothing is fetched until EnsureDataLoaded runs.
 * Until that load finishes, GetItems is empty and TryGetByCategory returns false. Dispose releases
 * only the subscription.
 */
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Infrastructure.Events;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Binding;
using Prism.Events;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Close.Models
{
    internal sealed class PaymentTypeNotificationAwareCollection : IPaymentTypeNotificationAwareCollection
    {
        private bool disposedValue;

        private readonly ObservableCollection<PaymentType> data;
        private readonly IDisposable eventSubscription;

        private readonly IPaymentTypeManager paymentTypeManager;



        public PaymentTypeNotificationAwareCollection(
            IPaymentTypeManager paymentTypeManager,
            IEventAggregator eventAggregator)
        {
            this.paymentTypeManager = paymentTypeManager ?? throw new ArgumentNullException(nameof(paymentTypeManager));

            data = new ObservableCollection<PaymentType>();
            data.CollectionChanged += OnDataCollectionChanged;

            // The fetch runs in ReloadDataAsync, and its result reaches the list only through the
            // ValueLoaded handler.
            LoadDataTask = new NotificationTask<System.Collections.Generic.IReadOnlyList<PaymentType>>(ReloadDataAsync);
            LoadDataTask.ValueLoaded += OnDataLoaded;

            eventSubscription = eventAggregator
                .GetEvent<ResourceChangedNotificationEvent<PaymentType>>()
                .Subscribe(OnPaymentTypeDataStoreChanged);
        }

        private NotificationTask<System.Collections.Generic.IReadOnlyList<PaymentType>> LoadDataTask { get; }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public System.Collections.Generic.IReadOnlyCollection<PaymentType> GetItems()
        {
            // The wrapper blocks changes by callers but stays live, so later loads show through
            // it.
            return new ReadOnlyCollection<PaymentType>(data);
        }

        public ICollectionView CreateDefaultView()
        {
            // WPF keeps one default view per source collection, so every caller shares the same
            // sorting, filtering and current item.
            return CollectionViewSource.GetDefaultView(data);
        }

        private void OnDataCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The sender passed on is the inner collection, not this wrapper.
            CollectionChanged?.Invoke(sender, e);
        }

        private void OnDataLoaded(object sender, System.Collections.Generic.IReadOnlyList<PaymentType> data)
        {
            // Items are added after whatever the list already holds, with no clearing first. For
            // example, a result with Numbers 7, 2 and 5 is added as 2, 5, 7.
            this.data.AddRange(data.OrderBy(i => i.Number));
        }

        private void OnPaymentTypeDataStoreChanged(ResourceChangedNotification<PaymentType> e)
        {

        }

        private Task<System.Collections.Generic.IReadOnlyList<PaymentType>> ReloadDataAsync(CancellationToken cancellationToken)
        {
            return paymentTypeManager.GetAllActiveAsync(cancellationToken);
        }

        public Task EnsureDataLoaded()
        {
            return LoadDataTask.RefreshAsync(runOnCompleted: false);
        }

        public bool TryGetByCategory(PaymentTypeCategory category, out PaymentType paymentType)
        {
            // The first match in list order wins. Because loads are sorted, two Cash types
            // numbered 4 and 1 yield the one numbered 1.
            paymentType = data.FirstOrDefault(i => i.Category == category);

            return paymentType is not null;
        }

        private void Dispose(bool disposing)
        {
            // The flag makes later calls do nothing, so the subscription is disposed at most once.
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
