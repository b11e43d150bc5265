/*
 * Keeps a list of mappings, each tying a source object and one of its property names to a proxy
 * property name, and passes the list's change notifications on through its own CollectionChanged
 * event. Adds build an item and insert it only when no equal item is already present, and removals
 * look up matching items by source, property name and proxy name. Queries filter the same list,
 * and GetParentPropertyNames follows proxy-to-property links back until it reaches names that are
 * not themselves proxies.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace CyroRex.Portos.POS.Infrastructure.ViewModels
{
    internal sealed class PropertyProxyMap : INotifyCollectionChanged
    {
        #region CollectionChanged

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        #endregion CollectionChanged

        #region Private fields

        private readonly object itemsLock = new object();
        private readonly ObservableCollection<PropertyProxyMapItem> items;

        #endregion Private fields

        #region Constructors

        public PropertyProxyMap()
        {
            items = new ObservableCollection<PropertyProxyMapItem>();
            // Subscribing here routes every insertion and removal on the inner collection out
            // through this map's CollectionChanged event.
            items.CollectionChanged += Items_CollectionChanged;
        }

        #endregion Constructors

        #region Internal methods

        /// <summary>
        /// Returns true only when the item was inserted; an item that Contains reports as already
        /// present is skipped and gives false.
        /// </summary>
        private bool Add(PropertyProxyMapItem item)
        {
            if (item == null)
                throw new ArgumentNullException(nameof(item));

            // The lock makes the Contains check and the insertion one step for callers that also
            // take itemsLock.
            lock (itemsLock)
            {
                if (!items.Contains(item))
                {
                    items.Add(item);
                    return true;
                }

                return false;
            }
        }

        private bool Remove(PropertyProxyMapItem item)
        {
            if (item == null)
                throw new ArgumentNullException(nameof(item));

            // Gives false when no equal item is in the list.
            return items.Remove(item);
        }

        #endregion Internal methods

        #region Public methods

        public bool Add(object source, string propertyName, string propertyProxyName)
        {
            var item = new PropertyProxyMapItem(source, propertyName, propertyProxyName);
            return Add(item);
        }

        public bool Remove(object source, string propertyName, string propertyProxyName)
        {
            // Finds the stored item matching all three keys first, so when none matches nothing is
            // removed and the result stays false.
            var item = GetItem(source, propertyName, propertyProxyName);

            var result = false;

            if (item != null)
                result = Remove(item);

            return result;
        }

        /// <summary>
        /// Counts only the removals that succeeded, so items already gone are not counted.
        /// </summary>
        private int Remove(PropertyProxyMapItem[] items)
        {
            if (items is null)
                throw new ArgumentNullException(nameof(items));

            var count = 0;

            foreach (var item in items)
            {
                var result = Remove(item);

                if (result)
                    count++;
            }

            return count;
        }

        public int RemoveAll(object source)
        {
            // GetItems returns an array copy, so the loop in Remove walks that copy while the
            // inner collection shrinks.
            var items = GetItems(source);
            return Remove(items);
        }

        public int RemoveAll(object source, string propertyName)
        {
            var items = GetItems(source, propertyName);
            return Remove(items);
        }

        public bool HasProxies(object source)
        {
            // True as soon as any mapping has this source.
            return items.FirstOrDefault(i => i.Source == source) != null;
        }

        /// <summary>
        /// Gets the corresponding parent property names related to the specified <paramref name="proxyPropertyName"/>.
        /// In case no parent mapping exists the proxy property itself is returned.
        /// </summary>
        /// <param name="sender">The property proxy source</param>
        /// <param name="proxyPropertyName">The original property proxy to find mapped properties</param>
        public ISet<string> GetParentPropertyNames(object sender, string proxyPropertyName)
        {
            var result = new HashSet<string>();

            // ToList materialises the matches before recursing, so each recursive call runs its
            // own query over the list.
            var parentPropertyNames = items
                .Where(i => i.Source == sender && i.PropertyProxyName == proxyPropertyName)
                .Select(i => i.PropertyName)
                .ToList();

            if (parentPropertyNames.Count > 0)
            {
                foreach (var propertyName in parentPropertyNames)
                {
                    // Example: with mappings (s, A to B) and (s, B to C), asking for C finds B,
                    // then B finds A, and A has no mapping, so the result is {A}.
                    result.UnionWith(GetParentPropertyNames(sender, propertyName));
                }
            }
            else
            {
                // A name that no mapping uses as a proxy is its own parent.
                result.Add(proxyPropertyName);
            }

            return result;
        }

        public ISet<string> GetPropertyProxyNames(object source, string propertyName)
        {
            // The HashSet drops duplicate proxy names, and an unknown source or property gives an
            // empty set.
            var proxies = items
                .Where(i => i.Source == source && i.PropertyName == propertyName)
                .Select(i => i.PropertyProxyName)
                .ToArray();

            return new HashSet<string>(proxies);
        }

        /// <summary>
        /// Pairs come back in the list's insertion order.
        /// </summary>
        public PropertyProxyNamePair[] GetPropertyNameProxies(object source)
        {
            var items = GetItems(source);
            var results = items
                .Select(i => new PropertyProxyNamePair(i.PropertyName, i.PropertyProxyName))
                .ToArray();

            return results;
        }

        /// <summary>
        /// Matches the proxy name across all sources.
        /// </summary>
        public PropertyProxyMapItem[] FindByPropertyProxyName(string propertyProxyName)
        {
            return items
                .Where(i => i.PropertyProxyName == propertyProxyName)
                .ToArray();
        }

        #endregion Public methods

        #region Private methods

        private PropertyProxyMapItem[] GetItems(object source)
        {
            return items
                .Where(i => i.Source == source)
                .ToArray();
        }

        private PropertyProxyMapItem[] GetItems(object source, string propertyName)
        {
            return items
                .Where(i => i.Source == source && i.PropertyName == propertyName)
                .ToArray();
        }

        /// <summary>
        /// Returns null when no mapping matches, which the public Remove relies on.
        /// </summary>
        private PropertyProxyMapItem GetItem(object source, string propertyName, string propertyProxyName)
        {
            return items
                .FirstOrDefault(i => i.Source == source && i.PropertyName == propertyName && i.PropertyProxyName == propertyProxyName);
        }

        #endregion Private methods

        #region CollectionChanged handlers

        private void RaiseCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            if (args is null)
                throw new ArgumentNullException(nameof(args));

            // With no subscribers nothing is raised, and the sender is this map rather than the
            // inner collection.
            CollectionChanged?.Invoke(this, args);
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaiseCollectionChanged(e);
        }

        #endregion CollectionChanged handlers
    }
}
