/*
 * Connects menus with the items that modules register for them, through one process-wide instance.
 * Registrations are kept in a locked dictionary keyed by menu name, so they can be made before any
 * menu exists. When a menu is added to the collection, the CollectionChanged handler replays every
 * stored registration for its name into it. RegisterMenuItem also pushes the item into a matching
 * menu that is already present. Register only stores items, so they reach a menu only when that
 * menu is added later.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using CyroRex.Portos.POS.Infrastructure.Models;

    /// <summary>
    /// The one place where menus meet their items. Modules register items by menu name while they
    /// initialize, before any view exists; a menu gets every item registered for its name when it
    /// joins Menus, and items registered later go straight into it.
    /// </summary>
    public sealed class MenuManager : IMenuManager, IMenuItemContextRegistry
    {
        /// <summary>
        /// Keyed by menu name, and the lists only grow. The dictionary itself is the lock object
        /// for every access to it.
        /// </summary>
        private readonly Dictionary<string, List<MenuItemContext>> registrations = new Dictionary<string, List<MenuItemContext>>();
        private readonly MenuCollection menus = new MenuCollection();

        private MenuManager()
        {
            // The handler is subscribed in the constructor, before any menu can be added, so no
            // Add event is missed.
            menus.CollectionChanged += Menus_CollectionChanged;
        }

        public static MenuManager Instance { get; } = new MenuManager();

        public IMenuCollection Menus => menus;

        public IMenuManager RegisterMenuItem(string menuName, MenuItemContext menuItemContext)
        {
            if (menuItemContext is null)
                throw new ArgumentNullException(nameof(menuItemContext));

            // The item is stored first so that a menu added later also gets it, and is then added
            // to any menu that already has this name.
            Register(menuName, new[] { menuItemContext });

            if (menus.TryGet(menuName, out var menu))
                menu.AddItem(menuItemContext);

            return this;
        }

        public void Register(string menuName, IEnumerable<MenuItemContext> menuItems)
        {
            if (menuName is null)
                throw new ArgumentNullException(nameof(menuName));

            lock (registrations)
            {
                if (!registrations.TryGetValue(menuName, out var items))
                    registrations[menuName] = items = new List<MenuItemContext>();

                // Duplicates are not filtered, so every registration stays in the list. A null
                // sequence makes AddRange throw.
                items.AddRange(menuItems);
            }
        }

        public IEnumerable<MenuItemContext> GetRegistrations(string menuName)
        {
            lock (registrations)
            {
                // Returns a copy made under the lock, so callers can enumerate it while others
                // register; an unknown name gives an empty array.
                return registrations.TryGetValue(menuName, out var items) ? items.ToArray() : new MenuItemContext[0];
            }
        }

        private void Menus_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only additions need the registrations replayed into them.
            if (e.Action != NotifyCollectionChangedAction.Add)
                return;

            foreach (IMenu menu in e.NewItems)
            {
                foreach (var menuItemContext in GetRegistrations(menu.Name))
                    menu.AddItem(menuItemContext);
            }
        }

        /// <summary>
        /// Menus by name; a menu added under a name already held replaces the old one.
        /// </summary>
        private sealed class MenuCollection : IMenuCollection
        {
            private readonly List<IMenu> items = new List<IMenu>();

            public event NotifyCollectionChangedEventHandler CollectionChanged;

            public IMenu this[string menuName] => TryGet(menuName, out var menu) ? menu : throw new KeyNotFoundException(menuName);

            public void Add(IMenu menu)
            {
                if (menu is null)
                    throw new ArgumentNullException(nameof(menu));

                // Removing by name first raises a Remove event for the menu being replaced, before
                // the Add event, so menu names stay unique.
                Remove(menu.Name);
                lock (items)
                    items.Add(menu);

                // Raised outside the lock; the manager's handler then fills the new menu from the
                // stored registrations.
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, menu));
            }

            public bool Remove(IMenu menu)
            {
                bool removed;
                lock (items)
                    removed = items.Remove(menu);

                if (removed)
                    CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, menu));

                return removed;
            }

            public bool Remove(string menuName)
            {
                // Returns false straight away when no menu has this name.
                return TryGet(menuName, out var menu) && Remove(menu);
            }

            public bool TryGet(string menuName, out IMenu menu)
            {
                lock (items)
                    menu = items.FirstOrDefault(i => i.Name == menuName);

                return menu != null;
            }

            public bool ContainsMenuWithName(string menuName) => TryGet(menuName, out _);

            public IEnumerator<IMenu> GetEnumerator()
            {
                // Enumerates a copy, so an Add or Remove during a foreach does not affect the
                // loop.
                lock (items)
                    return items.ToList().GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }
}
