/*
 * Mirrors a TicketPayments source as TicketPaymentViewModel items and keeps both sides in step.
 * Attach wraps every existing payment and hooks the source's changes, this collection's own
 * changes and each view model's PropertyChanged; Detach undoes all of it. Each change handler
 * unhooks the opposite one while it edits the other side, so an edit does not echo back. Add and
 * Reset are mirrored both ways and Replace only from the source; any other action throws
 * NotImplementedException.
 */
using CyroRex.Collections.Extensions;
using CyroRex.Common.Extensions;
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Infrastructure.Collections;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels;

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.Contracts;
using System.Linq;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Models
{
	public sealed class TicketPaymentViewModelCollection : AsyncObservableCollectionEx<TicketPaymentViewModel>
	{
		private TicketPayments source;
		/// <summary>
		/// Holds every view model whose PropertyChanged is hooked, so Detach and Reset can unhook
		/// them even after Clear has emptied this list.
		/// </summary>
		private readonly IList<TicketPaymentViewModel> subscribedTicketPayments;
		private Func<TicketPayment, TicketPaymentViewModel> viewModelFactory;

		public TicketPaymentViewModelCollection()
		{
			subscribedTicketPayments = new List<TicketPaymentViewModel>();
		}

		public void Attach(TicketPayments source, Func<TicketPayment, TicketPaymentViewModel> viewModelFactory)
		{
			// A second Attach without a Detach in between throws.
			if (this.source != null)
			{
				throw new InvalidOperationException("Another source is already attached.");
			}

			this.source = source ?? throw new ArgumentNullException(nameof(source));
			this.viewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));

			foreach (var ticketPayment in source)
			{
				var ticketPaymentViewModel = viewModelFactory(ticketPayment);

				SubscribeTicketPayment(ticketPaymentViewModel);

				Add(ticketPaymentViewModel);
			}

			source.CollectionChanged += OnPaymentsCollectionChanged;
			// Hooked only after the initial Adds, so those Adds are not pushed back into the
			// source.
			CollectionChanged += OnCollectionChanged;
		}

		public void Detach()
		{
			// Must follow Attach, since source is dereferenced here.
			source.CollectionChanged -= OnPaymentsCollectionChanged;
			CollectionChanged -= OnCollectionChanged;

			// Unhooks from a copy because each unsubscribe removes from subscribedTicketPayments;
			// Clear runs after OnCollectionChanged is unhooked, so the source keeps its payments.
			UnsubscribeTicketPayments(subscribedTicketPayments.ToArray());
			Clear();

			viewModelFactory = null;
			source = null;
		}

		private void UnsubscribeTicketPayments(IEnumerable<TicketPaymentViewModel> payments)
		{
			Contract.Requires(payments != null);

			payments.ForEach(UnsubscribeTicketPayment);
		}

		private void SubscribeTicketPayment(TicketPaymentViewModel ticketPayment)
		{
			Contract.Requires(ticketPayment != null);

			ticketPayment.PropertyChanged += OnTicketPaymentPropertyChanged;
			subscribedTicketPayments.Add(ticketPayment);
		}

		private void UnsubscribeTicketPayment(TicketPaymentViewModel ticketPayment)
		{
			Contract.Requires(ticketPayment != null);

			ticketPayment.PropertyChanged -= OnTicketPaymentPropertyChanged;
			subscribedTicketPayments.Remove(ticketPayment);
		}

		private void OnPaymentsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Unhooked while mirroring so the Adds below are not written back to the source, which
			// already holds those payments.
			CollectionChanged -= OnCollectionChanged;

			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					if (e.NewStartingIndex == -1)
					{
						return;
					}

					// New view models are appended at the end rather than inserted at
					// NewStartingIndex.
					for (int i = 0; i < e.NewItems.Count; i++)
					{
						TicketPayment ticketPayemnt = (TicketPayment)e.NewItems[i];

						TicketPaymentViewModel ticketPaymentViewModel = viewModelFactory(ticketPayemnt);

						SubscribeTicketPayment(ticketPaymentViewModel);

						Add(ticketPaymentViewModel);
					}
					break;
				case NotifyCollectionChangedAction.Replace:
					if (e.OldStartingIndex == -1)
					{
						return;
					}

					for (int i = 0; i < e.OldItems.Count; i++)
					{
						// Replace reuses the view model at the same position: for one payment
						// replaced at index 2, this[2] gets the new payment, unhooked during the
						// swap so its property changes are not written back to the source.
						int itemOldIndex = e.NewStartingIndex + i;

						TicketPayment ticketPayemntNew = (TicketPayment)e.NewItems[i];

						TicketPaymentViewModel ticketPaymentViewModel = this[itemOldIndex];
						UnsubscribeTicketPayment(ticketPaymentViewModel);
						ticketPaymentViewModel.SetTicketPayment(ticketPayemntNew);
						SubscribeTicketPayment(ticketPaymentViewModel);
					}
					break;
				case NotifyCollectionChangedAction.Reset:
					Clear();
					UnsubscribeTicketPayments(subscribedTicketPayments.ToArray());
					break;
				case NotifyCollectionChangedAction.Move:
				case NotifyCollectionChangedAction.Remove:
				default:
					throw new NotImplementedException();
			}

			CollectionChanged += OnCollectionChanged;
		}

		private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// The reverse direction: Adds and Reset on this collection are pushed into the source
			// with the source handler unhooked, so source.Add does not create a second view model.
			source.CollectionChanged -= OnPaymentsCollectionChanged;

			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					if (e.NewStartingIndex == -1)
					{
						return;
					}

					for (int i = 0; i < e.NewItems.Count; i++)
					{
						TicketPaymentViewModel ticketPaymentViewModel = (TicketPaymentViewModel)e.NewItems[i];
						TicketPayment ticketPayemnt = ticketPaymentViewModel.GetUnderlyingModel();

						SubscribeTicketPayment(ticketPaymentViewModel);

						source.Add(ticketPayemnt);
					}
					break;
				case NotifyCollectionChangedAction.Reset:
					UnsubscribeTicketPayments(subscribedTicketPayments.ToArray());
					source.Clear();
					break;
				case NotifyCollectionChangedAction.Replace:
				case NotifyCollectionChangedAction.Move:
				case NotifyCollectionChangedAction.Remove:
				default:
					throw new NotImplementedException();
			}

			source.CollectionChanged += OnPaymentsCollectionChanged;
		}

		private void OnTicketPaymentPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			TicketPaymentViewModel ticketPaymentViewModel = (TicketPaymentViewModel)sender;

			// Notifications with a null or empty property name are ignored.
			if (e.PropertyName.IsNullOrEmpty())
			{
				return;
			}

			TicketPayment ticketPayment = ticketPaymentViewModel.GetUnderlyingModel();

			// The position in this collection is used as the index into source, which relies on
			// both lists keeping the same order.
			var index = IndexOf(ticketPaymentViewModel);

			if (index != -1)
			{
				source[index] = ticketPayment;
			}
		}
	}
}
