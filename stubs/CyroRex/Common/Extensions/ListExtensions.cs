// Stand-in for the maker's CyroRex.Common.Extensions list helpers.
using System;
using System.Collections.Generic;

namespace CyroRex.Common.Extensions
{
    public static class ListExtensions
    {
        /// <summary>
        /// Index of the first item that matches, or -1.
        /// </summary>
        public static int FindIndex<T>(this IList<T> self, Predicate<T> match)
        {
            for (int i = 0; i < self.Count; i++)
            {
                if (match(self[i]))
                    return i;
            }

            return -1;
        }

        public static void DisposeAll(this IEnumerable<IDisposable> self)
        {
            foreach (var disposable in self)
            {
                disposable?.Dispose();
            }
        }
    }
}
