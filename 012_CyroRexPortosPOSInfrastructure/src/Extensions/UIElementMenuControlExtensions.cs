/*
 * Mirrors each menu item's key bindings as WPF input bindings on a framework element, so those
 * keys invoke the item's command through that element. SetMenuInputBindingProxy attaches handlers
 * to the menu's items collection and to each item's property and key-binding changes, then
 * registers bindings for items that already have a command. UnsetMenuInputBindingProxy detaches
 * the handlers and removes the bindings. The created bindings are recorded per menu item in a
 * static dictionary, which the handlers use to find and remove exactly the bindings they added. A
 * Command change takes two steps: bindings for the old command are removed before the change and
 * new ones are added after it.
 */
using CyroRex.Portos.POS.Infrastructure.Controls;
using CyroRex.Portos.POS.Infrastructure.Services;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace CyroRex.Portos.POS.Infrastructure.Extensions
{
	public static class UIElementMenuControlExtensions
	{
		/// <summary>
		/// Keyed by menu item only, not by element, so each list holds every input binding added
		/// for that item by any element.
		/// </summary>
		private static readonly ConcurrentDictionary<IMenuItem, IList<InputBinding>> registrations = new ConcurrentDictionary<IMenuItem, IList<InputBinding>>();

		public static void SetMenuInputBindingProxy(this FrameworkElement self, Menu menu)
		{
			if (self is null)
				throw new ArgumentNullException(nameof(self));

			if (menu is null)
				throw new ArgumentNullException(nameof(menu));

			((INotifyCollectionChanged) menu.Items).CollectionChanged += self.ItemsCollectionChanged;

			for (int i = 0; i < menu.Items.Count; i++)
			{
				var menuItem = (MenuItem) menu.Items[i];
				menuItem.PropertyChanging += self.MenuItemPropertyChanging;
				menuItem.PropertyChanged += self.MenuItemPropertyChanged;
				menuItem.KeyBindings.CollectionChanged += self.ItemKeyBindingsCollectionChanged;

				if (menuItem.Command != null)
				{
					// Items without a command get handlers but no bindings; a later Command change
					// registers them.
					RegisterInputBindings(self, menuItem);
				}
			}
		}

		public static void UnsetMenuInputBindingProxy(this FrameworkElement self, Menu menu)
		{
			if (self is null)
				throw new ArgumentNullException(nameof(self));

			if (menu is null)
				throw new ArgumentNullException(nameof(menu));

			((INotifyCollectionChanged) menu.Items).CollectionChanged -= self.ItemsCollectionChanged;

			for (int i = 0; i < menu.Items.Count; i++)
			{
				var menuItem = (MenuItem) menu.Items[i];
				menuItem.PropertyChanging -= self.MenuItemPropertyChanging;
				menuItem.PropertyChanged -= self.MenuItemPropertyChanged;
				menuItem.KeyBindings.CollectionChanged -= self.ItemKeyBindingsCollectionChanged;

				// This runs for every item, whatever its command, because an item with no
				// registration is simply skipped.
				UnregisterInputBindings(self, menuItem);
			}
		}

		private static void MenuItemPropertyChanging(this FrameworkElement self, object sender, PropertyChangingEventArgs e)
		{
			var menuItem = (MenuItem) sender;

			if (e.PropertyName == nameof(MenuItem.Command)
				&& menuItem.Command != null)
			{
				// Runs before the new command is assigned, so the bindings removed are the ones
				// built for the old command.
				UnregisterInputBindings(self, menuItem);
			}
		}

		private static void MenuItemPropertyChanged(this FrameworkElement self, object sender, PropertyChangedEventArgs e)
		{
			var menuItem = (MenuItem) sender;

			if (e.PropertyName == nameof(MenuItem.Command)
				&& menuItem.Command != null)
			{
				// Setting Command to null leaves the item with no bindings, because the changing
				// handler already removed them.
				RegisterInputBindings(self, menuItem);
			}
		}

		private static InputBinding[] CreateInputBindings(this IMenuItem item)
		{
			// One WPF binding is made per key binding: an item with F2 and Ctrl+P yields two
			// bindings that invoke the same command.
			var keyBindings = item.KeyBindings.ToArray();
			var result = new List<InputBinding>();
			var command = item.Command;

			if (command is null)
			{
				throw new InvalidOperationException("Menu item has no command set.");
			}

			var result2 = keyBindings.Select(i => CreateInputBinding(command, i))
							.ToArray();

			return result2;
		}

		private static InputBinding CreateInputBinding(this ICommand self, IKeyBinding keyBinding)
		{
			return new System.Windows.Input.KeyBinding(self, keyBinding.Key, keyBinding.ModifierKeys);
		}

		private static void RegisterInputBindings(FrameworkElement element, MenuItem menuItem)
		{
			if (menuItem is null)
				throw new ArgumentNullException(nameof(menuItem));

			var inputBindings = menuItem.CreateInputBindings();

			RegisterInputBindings(element, menuItem, inputBindings);
		}

		private static void RegisterInputBindings(this FrameworkElement element, MenuItem menuItem, params InputBinding[] inputBindings)
		{
			// The first registration for an item creates its list, and later ones append to it.
			IList<InputBinding> registration = registrations.GetOrAdd(menuItem, _menuItem => new List<InputBinding>());
			foreach (var inputBinding in inputBindings)
			{
				registration.Add(inputBinding);
				element.InputBindings.Add(inputBinding);
			}
		}

		private static void UnregisterInputBindings(this FrameworkElement element, MenuItem menuItem, params InputBinding[] inputBindings)
		{
			if (registrations.TryGetValue(menuItem, out IList<InputBinding>? registration))
			{
				foreach (var inputBinding in inputBindings)
				{
					registration.Remove(inputBinding);
					element.InputBindings.Remove(inputBinding);
				}
			}
		}

		private static void UnregisterInputBindings(FrameworkElement element, MenuItem menuItem)
		{
			if (registrations.TryGetValue(menuItem, out IList<InputBinding>? registration))
			{
				// A copy is passed because the called overload removes entries from this same list
				// while looping over it.
				UnregisterInputBindings(element, menuItem, registration.ToArray());
			}
		}

		private static InputBinding? FindInputBindingOrDefault(this InputBindingCollection self, IMenuItem menuItem, IKeyBinding binding)
		{
			if (registrations.TryGetValue(menuItem, out IList<InputBinding>? registration))
			{
				// Matches command, key and modifiers among the item's recorded bindings and
				// returns the first hit, or null.
				foreach (var item in registration.OfType<System.Windows.Input.KeyBinding>())
				{
					if (item.Command == menuItem.Command
						&& item.Key == binding.Key
						&& item.Modifiers == binding.ModifierKeys)
					{
						return item;
					}
				}
			}

			return null;
		}

		private static void ItemKeyBindingsCollectionChanged(this FrameworkElement self, object sender, NotifyCollectionChangedEventArgs e)
		{
			// The item is found by reference to the collection that raised the event. An item that
			// has never had bindings registered has no dictionary entry, so its changes are
			// ignored.
			var item = registrations.Keys.OfType<MenuItem>().FirstOrDefault(m => ReferenceEquals(m.KeyBindings, sender));
			if (item is null)
				return;

			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					if (e.NewStartingIndex == -1)
						return;

					for (int i = 0; i < e.NewItems.Count; i++)
					{
						int index = e.NewStartingIndex + i;
						var keyBinding = (IKeyBinding) e.NewItems[i];

						// The command is read for each added key; without one, the new key gets no
						// binding.
						ICommand? command = item.Command;
						if (command != null)
						{
							var inputBinding = CreateInputBinding(command, keyBinding);
							RegisterInputBindings(self, item, inputBinding);
						}
					}
					break;

				case NotifyCollectionChangedAction.Remove:
					if (e.OldStartingIndex == -1)
						return;

					for (int i = 0; i < e.OldItems.Count; i++)
					{
						int index = e.OldStartingIndex + i;
						var keyBinding = (IKeyBinding) e.OldItems[i];

						// The binding is looked up by its key data, because the removed
						// IKeyBinding is not the InputBinding object that was registered.
						InputBinding? inputBinding = self.InputBindings.FindInputBindingOrDefault(item, keyBinding);
						if (!(inputBinding is null))
						{
							UnregisterInputBindings(self, item, inputBinding);
						}
					}
					break;

				case NotifyCollectionChangedAction.Reset:
					throw new NotImplementedException();

				default:
					throw new NotImplementedException();
			}
		}

		private static void ItemsCollectionChanged(this FrameworkElement self, object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					if (e.NewStartingIndex == -1)
						return;

					for (int i = 0; i < e.NewItems.Count; i++)
					{
						int index = e.NewStartingIndex + i;
						var item = (MenuItem) e.NewItems[i];

						// A new item gets the handlers, and bindings only once it has a command.
						item.PropertyChanging += self.MenuItemPropertyChanging;
						item.PropertyChanged += self.MenuItemPropertyChanged;
						item.KeyBindings.CollectionChanged += self.ItemKeyBindingsCollectionChanged;

						if (item.Command != null)
						{
							RegisterInputBindings(self, item);
						}
					}
					break;
				case NotifyCollectionChangedAction.Remove:
					if (e.OldStartingIndex == -1)
						return;

					for (int i = 0; i < e.OldItems.Count; i++)
					{
						int index = e.OldStartingIndex + i;
						var item = (MenuItem) e.OldItems[i];

						item.PropertyChanging -= self.MenuItemPropertyChanging;
						item.PropertyChanged -= self.MenuItemPropertyChanged;
						item.KeyBindings.CollectionChanged -= self.ItemKeyBindingsCollectionChanged;

						UnregisterInputBindings(self, item);
					}
					break;
				case NotifyCollectionChangedAction.Reset:
					// The menu refreshes (re-sorts) its items after each add or remove; their
					// bindings are set again.
					foreach (MenuItem item in (IEnumerable) sender)
					{
						// Removing before re-adding keeps each item from collecting duplicate
						// bindings across refreshes.
						UnregisterInputBindings(self, item);

						if (item.Command != null)
						{
							RegisterInputBindings(self, item);
						}
					}
					break;
				default:
					throw new NotImplementedException();
			}
		}
	}
}
