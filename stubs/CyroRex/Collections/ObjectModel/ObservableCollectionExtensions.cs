// Stand-in for the maker's CyroRex.Collections extension of ObservableCollection<T> (AddRange), declared in the collection's own namespace, which its callers import.
using System.Collections.Generic;

namespace System.Collections.ObjectModel
{
    public static class ObservableCollectionExtensions
    {
        /// <summary>
        /// Adds the items in their order, one change notification each.
        /// </summary>
        public static void AddRange<T>(this ObservableCollection<T> self, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                self.Add(item);
            }
        }
    }
}
