/*
 * Typed WPF ListCollectionView that keeps its source list and a generic comparer alongside the
 * base view. SetComparer is the supported way to sort through this type: it puts the same object
 * into the base CustomSort and into the field that AsEnumerable and FirstOrDefault use. Those two
 * methods build their own sorted, filtered copy of the source. ProcessCollectionChanged falls back
 * to a full Refresh when a change touches more than one item.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Data;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace CyroRex.Portos.POS.Common.Models
{
    public class ListCollectionView<T> : ListCollectionView
    {
        private readonly IList<T> dataSource;
        private IComparer<T> comparer;

        public ListCollectionView(Collection<T> collection) : base(collection)
        {
            dataSource = collection ?? throw new ArgumentNullException(nameof(collection));
        }

        public ListCollectionView(List<T> list) : base(list)
        {
            dataSource = list ?? throw new ArgumentNullException(nameof(list));
        }

        [Obsolete("To set value, use SetComparer instead.")]
        new public IComparer CustomSort
        {
            get { return base.CustomSort; }
            // Throws here, but a caller holding a base ListCollectionView reference still reaches
            // the base setter. In that case the next AsEnumerable or FirstOrDefault throws from
            // EnsureComparersState, because the generic comparer was never set.
            set { throw new NotSupportedException(); }
        }

        [Obsolete("To set value, use SetComparer instead.")]
        new public IComparer ActiveComparer
        {
            get { return base.ActiveComparer; }
            set { throw new NotSupportedException(); }
        }

        public void SetComparer<TComparer>(TComparer comparer) where TComparer : IComparer, IComparer<T>
        {
            base.CustomSort   = comparer;
            this.comparer     = comparer;
        }
        
        public IEnumerable<T> AsEnumerable()
        {
            // Filter is checked item by item on a fresh sorted copy of the source, not read from
            // the view's current contents.
            return ToList().Where(i => this.Filter == null || this.Filter.Invoke(i));
        }
        
        public T FirstOrDefault()
        {
            return ToList().FirstOrDefault(i => this.Filter == null || this.Filter.Invoke(i));
        }

        /// <summary>
        /// Copies the whole source on every call, then sorts the copy with the generic comparer if
        /// one is set.
        /// </summary>
        List<T> ToList()
        {
            List<T> list = dataSource.ToList();
            EnsureComparersState();
            if (comparer is object)
                list.Sort(comparer);
            return list;
        }

        void EnsureComparersState()
        {
            // If either base sort property is set without the matching generic comparer, the
            // copy's order could differ from the view's, so that state throws.
            bool useComparer = base.CustomSort is object || base.ActiveComparer is object;

            if (comparer is null && useComparer)
            {
                throw new InvalidOperationException("Invalid state detected: Comparer not provided while custom sort or active comparer is set.");
            }
        }

        protected override void ProcessCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // figure out if the sort/filter needs refreshing
            bool refreshNeeded = false;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // we can expand the view if one (and only one) item has been inserted
                    refreshNeeded = e.NewItems.Count != 1;
                    break;

                case NotifyCollectionChangedAction.Remove:
                    // we can shrink the view if one (and only one) item has been removed
                    refreshNeeded = e.OldItems.Count != 1;
                    break;

                case NotifyCollectionChangedAction.Replace:
                    // we can adjust the view if the item count is unchanged
                    refreshNeeded = (e.NewItems.Count != 1) || (e.OldItems.Count != 1);
                    break;

                case NotifyCollectionChangedAction.Move:
                    // we can rebuild the view if one (and only one) item has been moved
                    refreshNeeded = (e.NewItems.Count != 1) || (e.NewStartingIndex < 0);
                    break;

                case NotifyCollectionChangedAction.Reset:
                    // Reset is not turned into a Refresh here; it is handed to the base processing
                    // unchanged.
                    break;

                default:
                    // Any action not listed above is treated as needing a full refresh.
                    refreshNeeded = true;
                    break;
            }

            if (refreshNeeded)
            {
                // Since we are going to refresh everything don't send info
                // about individual modifications.
                base.Refresh();
            }
            else
            {
                // Single-item changes go to the base class's incremental handling.
                base.ProcessCollectionChanged(e);
            }
        }
    }
}
