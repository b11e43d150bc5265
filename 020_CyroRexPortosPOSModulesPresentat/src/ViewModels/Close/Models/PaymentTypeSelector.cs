/*
 * Presents payment types for selection. The constructor builds a view over the shared collection
 * that shows active types ordered by number, and the class keeps a current selection that raises
 * SelectedPaymentTypeChanged. Whenever the collection changes and nothing is selected yet, the
 * first visible type is picked automatically. The Try methods search the underlying items directly
 * rather than the view, and EnsureDataLoaded passes straight through to the collection.
 */
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Close.Models
{
    internal sealed class PaymentTypeSelector : ViewModelBase, IPaymentTypeSelector
    {
        private PaymentType selectedPaymentType;
        private readonly IPaymentTypeNotificationAwareCollection data;

        public event EventHandler<PaymentType> SelectedPaymentTypeChanged;

        public PaymentTypeSelector(IPaymentTypeNotificationAwareCollection data)
        {
            CollectionView = data.CreateDefaultView();
            CollectionView.SortDescriptions.Add(new SortDescription(nameof(PaymentType.Number), ListSortDirection.Ascending));
            CollectionView.Filter = PaymentTypeFilter;

            this.data = data;
            // The subscription comes after the view is configured, so the auto-select handler
            // always works against a sorted and filtered view.
            this.data.CollectionChanged += OnDataCollectionChanged;
        }

        public ICollectionView CollectionView { get; }

        public PaymentType SelectedPaymentType
        {
            get { return selectedPaymentType; }
            set
            {
                SetValueAndReturnIfChanged(ref selectedPaymentType, value, SelectedPaymentTypeChanged,
                    nameof(SelectedPaymentType));
            }
        }

        private bool PaymentTypeFilter(object obj)
        {
            // Objects that are not PaymentType, as well as inactive types, are hidden from the
            // view.
            return obj is PaymentType item && item.IsActive;
        }

        private void OnDataCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // This only fills an empty selection; an existing choice is kept even if it later
            // becomes inactive.
            if (SelectedPaymentType == null && CollectionView.TryGetFirstInView(out PaymentType paymentType))
            {
                SelectedPaymentType = paymentType;
            }
        }



        #region IPaymentTypeSelector members

        /// <inheritdoc />
        public bool TrySelectByPaymentTypeNumber(int paymentTypeNumber)
        {
            // Searches every item, including inactive ones the view hides, so this can select a
            // type that is not visible in the list; when several share a number, the first in
            // collection order wins.
            var item = data.GetItems().FirstOrDefault(i => i.Number == paymentTypeNumber);

            var itemFound = item != null;
            if (itemFound)
            {
                SelectedPaymentType = item;
            }

            return itemFound;
        }

        /// <inheritdoc />
        public bool TrySelectFirst()
        {
            // Orders active items by Number, so this picks the first item the view shows.
            var item = data.GetItems().Where(i => i.IsActive).OrderBy(i => i.Number).FirstOrDefault();

            var itemFound = item != null;
            if (itemFound)
            {
                SelectedPaymentType = item;
            }

            return itemFound;
        }

        public Task EnsureDataLoaded()
            => data.EnsureDataLoaded();

        #endregion
    }
}
