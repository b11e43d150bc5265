/*
 * Keeps values in per-priority first-in-first-out queues held in a sorted dictionary, so items
 * leave in the comparer's priority order and, within one priority, in insertion order. Enqueue,
 * Peek and Dequeue share one lock and keep Count equal to the total number of queued items. Each
 * add or removal raises CollectionChanged with the affected value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace CyroRex.Portos.POS.Modules.InteractionModule.Models
{
    internal class PriorityQueue<TValue, TPriority> : IEnumerable<TValue>, INotifyCollectionChanged
        where TPriority : IComparable
    {
        /// <summary>
        /// Every key maps to a non-empty queue, because Dequeue removes a key once its queue
        /// drains, so the first entry always holds the next item to return.
        /// </summary>
        readonly SortedDictionary<TPriority, Queue<TValue>> dict;
        readonly object queueSyncLock = new object();

        public PriorityQueue(PriorityQueueType type)
        {
            IComparer<TPriority> comparer;

            if (type == PriorityQueueType.Maximum)
            {
                comparer = new DescendingComparer<TPriority>();
            }
            else
            {
                comparer = new AscendingComparer<TPriority>();
            }

            // The comparer chosen from type decides which priority sorts first, and so which queue
            // Peek and Dequeue read.
            dict = new SortedDictionary<TPriority, Queue<TValue>>(comparer);
        }

        public int Count { get; private set; }

        public bool IsEmpty => Count == 0;

        public void Enqueue(TValue val, TPriority priority = default(TPriority))
        {
            lock (queueSyncLock)
            {
                if (!dict.ContainsKey(priority))
                {
                    dict[priority] = new Queue<TValue>();
                }

                dict[priority].Enqueue(val);

                Count++;
            }

            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, val));
        }

        public TValue Peek()
        {
            lock (queueSyncLock)
            {
                // First() throws InvalidOperationException when nothing is queued, so callers
                // check IsEmpty beforehand.
                var firstPair = dict.First();

                return firstPair.Value.Peek();
            }
        }

        public TValue Dequeue()
        {
            lock (queueSyncLock)
            {
                var firstPair = dict.First();
                var queue = firstPair.Value;
                var val = queue.Dequeue();

                Count--;

                if (queue.Count == 0)
                {
                    dict.Remove(firstPair.Key);
                }

                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, val));

                return val;
            }
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }

        public IEnumerator<TValue> GetEnumerator()
        {
            // Yields items in the same order Dequeue would remove them, without taking the lock.
            foreach (var pair in dict.Values)
            {
                foreach (var priorityValue in pair)
                {
                    yield return priorityValue;
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
