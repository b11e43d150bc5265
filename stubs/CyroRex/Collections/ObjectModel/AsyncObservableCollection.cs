// Stand-in for the maker's CyroRex.Collections.ObjectModel.AsyncObservableCollection<T>: an observable
// collection that may be changed from any thread and raises its change events on the synchronization
// context it was created on (the dispatcher of the UI thread in the program).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;

namespace CyroRex.Collections.ObjectModel
{
    public class AsyncObservableCollection<T> : ObservableCollection<T>
    {
        private readonly SynchronizationContext synchronizationContext = SynchronizationContext.Current;

        public AsyncObservableCollection()
        {
        }

        public AsyncObservableCollection(IList<T> list)
            : base(list)
        {
        }

        public override event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Adds the items and raises one multi-item Add for them.
        /// </summary>
        public void AddRange(IEnumerable<T> items)
        {
            CheckReentrancy();
            var added = items.ToList();
            if (added.Count == 0)
                return;

            int startIndex = Count;
            foreach (var item in added)
            {
                Items.Add(item);
            }

            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            RaiseCollectionChangedMultiItem(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, added, startIndex));
        }

        public int FindIndex(Predicate<T> match)
        {
            for (int i = 0; i < Count; i++)
            {
                if (match(this[i]))
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Raises a change of several items. A collection view of the UI accepts a single item a
        /// change only, so it gets a Reset instead; every other handler gets the change itself.
        /// </summary>
        protected virtual void RaiseCollectionChangedMultiItem(NotifyCollectionChangedEventArgs e)
        {
            OnContext(() =>
            {
                var handlers = CollectionChanged;
                if (handlers == null)
                    return;

                using (BlockReentrancy())
                {
                    foreach (NotifyCollectionChangedEventHandler handler in handlers.GetInvocationList())
                    {
                        handler(this, IsCollectionView(handler.Target)
                            ? new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset)
                            : e);
                    }
                }
            });
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            OnContext(() =>
            {
                using (BlockReentrancy())
                {
                    CollectionChanged?.Invoke(this, e);
                }
            });
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            OnContext(() => base.OnPropertyChanged(e));
        }

        private void OnContext(Action action)
        {
            if (synchronizationContext == null || synchronizationContext == SynchronizationContext.Current)
                action();
            else
                synchronizationContext.Send(_ => action(), null);
        }

        private static bool IsCollectionView(object target)
        {
            for (var type = target?.GetType(); type != null; type = type.BaseType)
            {
                if (type.FullName == "System.Windows.Data.CollectionView")
                    return true;
            }

            return false;
        }
    }
}
