/*
 * Reads the first item the view enumerates, after its filter and sort, and returns it only if it
 * is a T.
 */
namespace System.ComponentModel
{
    public static class ICollectionViewExtensions
    {
        public static bool TryGetFirstInView<T>(this ICollectionView self, out T item)
        {
            System.Collections.IEnumerator enumerator = self.GetEnumerator();
            if (enumerator.MoveNext())
            {
                object current = enumerator.Current;
                // A null or non-T first item gives false without checking later items.
                if (current is T cur)
                {
                    item = cur;
                    return true;
                }
            }
            item = default(T);
            return false;
        }
    }
}
