/*
 * Helpers for NotifyCollectionChangedEventArgs. IsEmpty is true when both item lists are null or
 * empty, as they are for a Reset event.
 */
using System.Collections;
using System.Linq;

namespace System.Collections.Specialized
{
    public static class NotifyCollectionChangedEventArgsExtensions
    {
        public static bool IsEmpty(this NotifyCollectionChangedEventArgs e)
        {
            return (e.NewItems == null || e.NewItems.Count == 0) && (e.OldItems == null || e.OldItems.Count == 0);
        }

        public static bool TryGetNewItems<T>(this NotifyCollectionChangedEventArgs e, out Collections.Generic.IEnumerable<T> items)
        {
            // OfType skips nulls and items that are not T. items is null when the list itself is
            // null, and the method returns true only if at least one T remains.
            items = e.NewItems?.OfType<T>();
            return items?.Any() == true;
        }
        
        public static bool TryGetOldItems<T>(this NotifyCollectionChangedEventArgs e, out Collections.Generic.IEnumerable<T> items)
        {
            items = e.OldItems?.OfType<T>();
            return items?.Any() == true;
        }
    }
}
