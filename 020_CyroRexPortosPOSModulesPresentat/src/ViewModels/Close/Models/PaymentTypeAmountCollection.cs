/*
 * Keeps one amount entry per payment type of a source collection, matched by the type's Number,
 * and sums the entries into TotalAmount. The constructor wraps the entries in a default collection
 * view and subscribes to the source, so added or removed payment types add or drop entries. Each
 * amount change recalculates the total, and a change of the total raises TotalAmountChanged unless
 * a clear is in progress. Amounts can be copied out as ticket payments or filled back in from
 * them.
 */
using CyroRex.Common.Extensions;
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Models;
using Prism.Events;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;


namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Close.Models
{
	internal sealed class PaymentTypeAmountCollection
		: ViewModelBase
		, IPaymentTypeAmountCollection
	{
		private decimal totalAmount;
		/// <summary>
		/// Set only while Clear runs, so zeroing many entries yields one TotalAmountChanged instead
		/// of one per entry.
		/// </summary>
		private bool supressTotalAmountChangedEvent;

		private readonly IPaymentTypeNotificationAwareCollection source;
		private readonly ObservableCollection<IPaymentTypeAmountCollectionItem> items;

		private readonly object clearLock = new object();


		public event EventHandler<decimal> TotalAmountChanged;


		public PaymentTypeAmountCollection(IPaymentTypeNotificationAwareCollection source)
		{
			items = new ObservableCollection<IPaymentTypeAmountCollectionItem>();

			CollectionView = CollectionViewSource.GetDefaultView(items);

			// The view sorts by the payment type's Number in ascending order and hides inactive
			// types; the totals and copy methods below still read every entry, hidden or not.
			CollectionView.SortDescriptions.Add(new SortDescription(nameof(IPaymentTypeAmountCollectionItem.PaymentType) + "." + nameof(PaymentType.Number), ListSortDirection.Ascending));
			CollectionView.Filter = PaymentTypeAmountFilter;

			this.source = source ?? throw new ArgumentNullException(nameof(source));
			this.source.CollectionChanged += OnPaymentTypesCollectionChanged;
		}


		public ICollectionView CollectionView { get; }
		public decimal TotalAmount
		{
			get => totalAmount;
			private set => SetValueAndReturnIfChanged(ref totalAmount, value, (decimal oldValue, decimal newValue) => RaiseTotalAmountChangedIfNotSupressed());
		}


		private void OnPaymentTypesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Move and Replace notifications leave the entries untouched.
			if (e.Action == NotifyCollectionChangedAction.Move || e.Action == NotifyCollectionChangedAction.Replace)
				return;


			// remove old items

			if (e.TryGetOldItems<PaymentType>(out var oldItems))
			{
				foreach (var oldItem in oldItems)
				{
					var removedPaymentTypeNumber = oldItem.Number;

					var itemToRemove = items.FirstOrDefault(i => i.PaymentType.Number == removedPaymentTypeNumber);
					if (itemToRemove != null)
					{
						// Unsubscribing before removal keeps a dropped entry from recalculating
						// the total if its amount is set later.
						itemToRemove.Amount.NumericValueChanged -= OnItemAmountChanged;
						items.Remove(itemToRemove);
					}
				}
			}


			// add new items

			if (e.TryGetNewItems<PaymentType>(out var newItems))
			{
				foreach (var newItem in newItems)
				{
					var newCollectionItem = new PaymentTypeAmountCollectionItem(newItem);
					newCollectionItem.Amount.NumericValueChanged += OnItemAmountChanged;

					items.Add(newCollectionItem);
				}
			}
		}

		private void OnItemAmountChanged(object sender, decimal e)
		{
			RecalculateTotalAmount();
		}

		private void RecalculateTotalAmount()
		{
			TotalAmount = items.Sum(i => i.Amount.NumericValue);
		}

		private void RaiseTotalAmountChangedIfNotSupressed()
		{
			if (supressTotalAmountChangedEvent)
				return;

			TotalAmountChanged?.Invoke(this, TotalAmount);
		}

		private bool PaymentTypeAmountFilter(object obj)
		{
			var target = obj as IPaymentTypeAmountCollectionItem;
			return target != null && target.PaymentType.IsActive;
		}


		public Task EnsureDataLoaded()
		{
			return source.EnsureDataLoaded();
		}

		public void Clear()
		{
			lock (clearLock)
			{
				// While the flag is set, recalculations from the zeroed amounts still update
				// TotalAmount but raise nothing; the single raise afterwards reports the final
				// total.
				supressTotalAmountChangedEvent = true;

				foreach (var item in items)
					item.Clear();

				supressTotalAmountChangedEvent = false;
				RaiseTotalAmountChangedIfNotSupressed();
			}
		}

		public decimal GetTotalCashAmount()
		{
			// The entries are snapshotted before filtering; every category other than Cash counts
			// as cashless below, so the two results add up to the sum of all entries.
			return items
				.ToArray()
				.Where(i => i.PaymentType.Category == PaymentTypeCategory.Cash)
				.Sum(i => i.Amount.NumericValue);
		}

		public decimal GetTotalCashlessAmount()
		{
			return items
				.ToArray()
				.Where(i => i.PaymentType.Category != PaymentTypeCategory.Cash)
				.Sum(i => i.Amount.NumericValue);
		}

		/// <summary>
		/// Appends one payment per non-zero entry without clearing ticketPayments, so a second call
		/// adds duplicates.
		/// </summary>
		public void BindAmountsTo(TicketPaymentViewModelCollection ticketPayments, string currencyLabel)
		{
			if (ticketPayments == null) throw new ArgumentNullException(nameof(ticketPayments));

			foreach (var item in items.ToArray())
			{
				if (item.TryCreateNonZeroTicketPayment(currencyLabel, out var ticketPayment))
				{
					var ticketPaymentModel = new TicketPaymentViewModel(ticketPayment);
					ticketPayments.Add(ticketPaymentModel);
				}
			}
		}

		public void BindAmountsFrom(TicketPaymentViewModelCollection ticketPayments)
		{
			// Zeroing first makes the loop accumulate onto empty entries rather than onto amounts
			// typed earlier.
			Clear();

			foreach (var item in ticketPayments.ToList().Select(i => i.GetUnderlyingModel()))
			{
				var itemPaymentTypeNumber = item.PaymentType.Number;
				var amount = item.Amount.ToDomesticMoney().Amount;

				// Payments whose type number matches no entry are dropped.
				var collectionItem = items.FirstOrDefault(i => i.PaymentType.Number == itemPaymentTypeNumber);

				if (collectionItem != null)
				{
					// Several payments of one type add up, for example two cash payments worth 10
					// and 5.5 in domestic money give 15.5, written as 15.50 under an English UI
					// culture.
					var value = collectionItem.Amount.NumericValue + amount;
					collectionItem.Amount.StringValue = value.ToString("N2", CultureInfo.CurrentUICulture);
				}
			}
		}
	}
}
