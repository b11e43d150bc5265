/*
 * Filtered view over ticket view models that re-runs its filter when an item's IsClosed or Name
 * changes, and refreshes fully whenever any hooked item raises PropertyChanged. Items present at
 * construction are hooked; the collection-changed handler hooks added items, unhooks removed ones,
 * does both for replacements and leaves Move and Reset alone.
 */
using global::CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels;

using CyroRex.Portos.POS.Common.Models;
using CyroRex.Reflection.Helpers;

using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq.Expressions;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Models
{
	public sealed class TicketViewModelCollectionView : ListCollectionView<ITicketViewModel>
	{
		public TicketViewModelCollectionView(Collection<ITicketViewModel> sourceCollection)
			: base(sourceCollection)
		{
			this.IsLiveFiltering = true;

			// These names must match ITicketViewModel property names, since live filtering watches
			// properties by name.
			LiveFilteringProperties.Add("IsClosed");
			LiveFilteringProperties.Add("Name");

			SubscribeItems(sourceCollection);
		}

		public override bool PassesFilter(object item)
		{
			return base.PassesFilter(item);
		}

		private void SubscribeItems(IList items)
		{
			for (int i = 0; i < items.Count; i++)
			{
				// Items without property notifications are skipped here, whereas the add and
				// remove handlers cast and would throw on them.
				if (items[i] is INotifyPropertyChanged item)
				{
					SubscribeItem(item);
				}
			}
		}

		private void UnsubscribeItems(IList items)
		{
			for (int i = 0; i < items.Count; i++)
			{
				if (items[i] is INotifyPropertyChanged item)
				{
					UnsubscribeItem(item);
				}
			}
		}

		/// <summary>
		/// Takes the name from a lambda, so t =&gt; t.Name adds "Name" and a renamed property fails
		/// to compile here.
		/// </summary>
		private void AddLiveFilteringProperty<T>(Expression<Func<ITicketViewModel, T>> propertyExpression)
		{
			string propertyName = ReflectionHelper.GetPropertyName(propertyExpression);

			LiveFilteringProperties.Add(propertyName);
		}

		private void SubscribeItem(INotifyPropertyChanged item)
		{
			if (item == null)
			{
				throw new ArgumentNullException(nameof(item));
			}

			item.PropertyChanged += Ticket_PropertyChanged;
		}

		private void UnsubscribeItem(INotifyPropertyChanged item)
		{
			if (item == null)
			{
				throw new ArgumentNullException(nameof(item));
			}

			item.PropertyChanged -= Ticket_PropertyChanged;
		}

		/// <summary>
		/// Any property, not just the live-filtering ones, refreshes the whole view, re-filtering
		/// and re-sorting every item.
		/// </summary>
		private void Ticket_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			Refresh();
		}

		private void OnCollectionItemAdded(NotifyCollectionChangedEventArgs e)
		{
			// No position reported: nothing is hooked.
			if (e.NewStartingIndex == -1)
			{
				return;
			}

			for (int i = 0; i < e.NewItems.Count; i++)
			{
				var item = (INotifyPropertyChanged)e.NewItems[i];

				SubscribeItem(item);
			}
		}

		private void OnCollectionItemMoved(NotifyCollectionChangedEventArgs e)
		{
			OnCollectionItemRemoved(e);
			OnCollectionItemAdded(e);
		}

		private void OnCollectionItemRemoved(NotifyCollectionChangedEventArgs e)
		{
			if (e.OldStartingIndex == -1)
			{
				return;
			}

			for (int i = 0; i < e.OldItems.Count; i++)
			{
				var item = (INotifyPropertyChanged)e.OldItems[i];

				UnsubscribeItem(item);
			}
		}

		private void OnCollectionItemReplaced(NotifyCollectionChangedEventArgs e)
		{
			OnCollectionItemRemoved(e);
			OnCollectionItemAdded(e);
		}

		private void OnCollectionItemReseted(NotifyCollectionChangedEventArgs e)
		{
		}

		private void TicketCollectionView_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					OnCollectionItemAdded(e);
					break;
				case NotifyCollectionChangedAction.Remove:
					OnCollectionItemRemoved(e);
					break;
				case NotifyCollectionChangedAction.Replace:
					OnCollectionItemReplaced(e);
					break;
				// Move keeps the same items, so their subscriptions stay as they are.
				case NotifyCollectionChangedAction.Move:
					break;
				// Items hooked before a Reset stay hooked, since the reset handler is empty.
				case NotifyCollectionChangedAction.Reset:
					OnCollectionItemReseted(e);
					break;
				default:
					break;
			}
		}
	}
}
