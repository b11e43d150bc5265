/*
 * Holds input bindings tagged with a group name and reports each change through CollectionChanged.
 * Add, Remove and Clear first change the private collection and only then raise the event, so a
 * handler that enumerates this object sees the state after the change. RemoveByGroupName goes
 * through Remove, so removing a group of three bindings raises three separate Remove events.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using CyroRex.Portos.POS.Infrastructure.Services;

namespace CyroRex.Portos.POS.Modules.SharedServicesModule.InputBinding.Models
{
    internal class GroupedInputBindingCollection : IGroupedInputBindingCollection
    {
        private readonly Collection<IGroupedInputBinding> collection;

        public GroupedInputBindingCollection()
        {
            this.collection = new Collection<IGroupedInputBinding>();
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public void Add(IGroupedInputBinding item)
        {
            this.collection.Add(item);

            this.NotifyAdd(item);
        }

        public void Remove(IGroupedInputBinding item)
        {
            this.collection.Remove(item);

            this.NotifyRemove(item);
        }

        public void Clear()
        {
            this.collection.Clear();

            this.NotifyReset();
        }

        /// <summary>
        /// Uses case-sensitive string equality; a null name matches only bindings whose GroupName
        /// is null.
        /// </summary>
        public bool ContainsGroup(string groupName)
        {
            return this.collection.Any(m => m.GroupName == groupName);
        }
        
        public void RemoveByGroupName(string groupName)
        {
            // ToList copies the matches first, because Remove changes the underlying collection
            // and enumerating it during that change would throw.
            foreach (var item in this.collection.Where(m => m.GroupName == groupName).ToList())
            {
                this.Remove(item);
            }
        }

        public IEnumerator<IGroupedInputBinding> GetEnumerator()
        {
            return this.collection.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.collection.GetEnumerator();
        }

        private void NotifyAdd(IGroupedInputBinding context)
        {
            var e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, context, 0);
            this.RaiseCollectionChanged(e);
        }

        private void NotifyRemove(IGroupedInputBinding context)
        {
            var e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, context, 0);
            this.RaiseCollectionChanged(e);
        }

        private void NotifyReset()
        {
            // A Reset event carries no items, so listeners must re-read the whole collection.
            var e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
            this.RaiseCollectionChanged(e);
        }

        private void RaiseCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            this.CollectionChanged?.Invoke(this, e);
        }
    }
}
