/*
 * Thin subclass of AsyncObservableCollection that adds no behavior; both constructors pass
 * straight to the base, either empty or seeded from a list.
 */
using CyroRex.Collections.ObjectModel;
using System.Collections.Generic;

namespace CyroRex.Portos.POS.Infrastructure.Collections
{
    public class AsyncObservableCollectionEx<T> : AsyncObservableCollection<T>
    {
        public AsyncObservableCollectionEx()
            : base()
        {
        }

        public AsyncObservableCollectionEx(IList<T> list)
            : base(list)
        {
        }
    }
}
