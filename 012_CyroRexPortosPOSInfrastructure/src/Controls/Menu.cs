/*
 * A WPF items control that shows menu items sorted by SortHint and adds itself to
 * MenuManager.Instance once initialized. Items come either from a MenuItemContext, which becomes a
 * MenuItem with its own copy of the key bindings, or from the IList members, which pass MenuItem
 * values straight to Items. Adding or removing through AddItem and RemoveItem is followed by a
 * refresh of the items view. Every items change is passed on to ItemsChanged subscribers after
 * base handling.
 */
using CyroRex.Portos.POS.Infrastructure.Models;
using CyroRex.Portos.POS.Infrastructure.Services;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xaml;

namespace CyroRex.Portos.POS.Infrastructure.Controls
{
	internal sealed class MenuItemCollection : ObservableCollection<IMenuItem>
	{
		public MenuItemCollection() { }

		public MenuItemCollection(IList<IMenuItem> list) : base(list) { }
	}

	public sealed class Menu : ItemsControl, IMenu, IList
	{
		/// <summary>
		/// Raised from OnItemsChanged with the same arguments, after the base control has handled
		/// the change.
		/// </summary>
		public event NotifyCollectionChangedEventHandler? ItemsChanged;

		public static readonly DependencyProperty MenuNameProperty = DependencyProperty.Register(
			nameof(MenuName),
			typeof(string),
			typeof(Menu),
			null);

		public Menu()
		{
			// Sorting the view by SortHint ascending makes display order independent of insertion
			// order: hints 3, 1, 2 show as 1, 2, 3.
			var startItemsSortOrder = new System.ComponentModel.SortDescription(nameof(MenuItem.SortHint), System.ComponentModel.ListSortDirection.Ascending);
			this.Items.SortDescriptions.Add(startItemsSortOrder);

			// In the designer the constructor stops here, so a design-time menu is never added to
			// MenuManager.
			if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
				return;

			this.Initialized += this.MenuControl_Initialized;
		}

		protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
		{
			_ = this.MenuName;

			_ = MenuManager.Instance;

			base.OnItemsChanged(e);

			this.ItemsChanged?.Invoke(this, e);
		}

		protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
		{
			base.OnItemsSourceChanged(oldValue, newValue);
		}

		public string MenuName
		{
			get => (string) this.GetValue(MenuNameProperty);
			set => this.SetValue(MenuNameProperty, value);
		}

		public MenuItem AddItem(MenuItemContext menuItemContext)
		{
			if (menuItemContext is null)
				throw new ArgumentNullException(nameof(menuItemContext));

			// A new collection is built in both cases, so the item never shares the context's
			// collection object, and a null set becomes an empty one.
			KeyBindingCollection keyBindings = menuItemContext.KeyBindings is null
				? new KeyBindingCollection()
				: new KeyBindingCollection(menuItemContext.KeyBindings);

			var menuItem = new MenuItem
			{
				Label = menuItemContext.Label,
				Command = menuItemContext.Command,
				Color = menuItemContext.Color,
				Icon = menuItemContext.Icon,
				GroupName = menuItemContext.GroupName,
				SortHint = menuItemContext.SortHint,
				ShortcutTooltip = menuItemContext.ShortcutTooltip,
				KeyBindings = keyBindings,
			};

			this.AddItem(menuItem);

			return menuItem;
		}

		public void RemoveItem(MenuItem item)
		{
			if (item is null)
				throw new ArgumentNullException(nameof(item));

			this.Items.Remove(item);
			// The refresh re-applies the SortHint order and raises a Reset on the items view.
			this.Items.Refresh();
		}

		private MenuManager GetMenuManager()
		{
			return MenuManager.Instance;
		}

		private void AddItem(MenuItem menuItem)
		{
			this.Items.Add(menuItem);
			this.Items.Refresh();
		}

		private void RaiseInputBindingChanged(InputBindingChangedEventHandler? eventHandler, InputBinding inputBinding)
		{
			if (eventHandler != null)
			{
				eventHandler(this, inputBinding);
			}
		}

		private void MenuItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					foreach (MenuItem item in e.NewItems)
					{
						this.AddItem(item);
					}
					break;
				case NotifyCollectionChangedAction.Remove:
					foreach (MenuItem item in e.OldItems)
					{
						this.RemoveItem(item);
					}
					break;
				case NotifyCollectionChangedAction.Reset:
					this.Items.Refresh();
					break;
				default:
					throw new NotImplementedException();
			}
		}

		private void MenuControl_Initialized(object sender, EventArgs e)
		{
			// Adds this menu to the manager's Menus list once WPF has finished initializing it.
			MenuManager.Instance.Menus.Add(this);
		}

		#region IList
		/// <summary>
		/// The IList members cast each value to MenuItem, so any other type throws
		/// InvalidCastException. Unlike AddItem, they do not refresh the view.
		/// </summary>
		public int Add(object item)
		{
			return this.Items.Add((MenuItem) item);
		}

		public void Clear()
		{
			this.Items.Clear();
		}

		public bool Contains(object value)
		{
			return this.Items.Contains((MenuItem) value);
		}

		public int IndexOf(object value)
		{
			return this.Items.IndexOf((MenuItem) value);
		}

		public void Insert(int index, object value)
		{
			this.Items.Insert(index, (MenuItem) value);
		}

		public bool IsFixedSize => ((IList) this.Items).IsFixedSize;

		public bool IsReadOnly => ((IList) this.Items).IsReadOnly;

		public void Remove(object value)
		{
			this.Items.Remove((MenuItem) value);
		}

		public void RemoveAt(int index)
		{
			this.Items.RemoveAt(index);
		}

		public object this[int index]
		{
			get => this.Items[index];
			set => this.Items[index] = (MenuItem) value;
		}

		/// <summary>
		/// The target array must be a MenuItem[], or the cast fails.
		/// </summary>
		public void CopyTo(Array array, int index)
		{
			this.Items.CopyTo((MenuItem[]) array, index);
		}

		public int Count => this.Items.Count;

		public bool IsSynchronized => ((ICollection) this.Items).IsSynchronized;

		public object SyncRoot => ((ICollection) this.Items).SyncRoot;

		IEnumerable<IMenuItem> IMenu.Items => this.Items.Cast<IMenuItem>();

		string IMenu.Name => this.MenuName;

		public IEnumerator GetEnumerator()
		{
			return ((IEnumerable) this.Items).GetEnumerator();
		}

		/// <summary>
		/// The explicit IMenu members cast or forward to the public MenuItem-based methods.
		/// </summary>
		void IMenu.RemoveItem(IMenuItem item)
		{
			this.RemoveItem((MenuItem) item);
		}

		IMenuItem IMenu.AddItem(MenuItemContext menuItemContext)
		{
			return this.AddItem(menuItemContext);
		}
		#endregion
	}
}
