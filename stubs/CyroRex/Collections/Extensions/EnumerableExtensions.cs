// Stand-in for the maker's CyroRex.Collections.Extensions sequence helpers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace CyroRex.Collections.Extensions
{
    public static class EnumerableExtensions
    {
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> self)
        {
            return self == null || !self.Any();
        }

        public static bool IsNotNullOrEmpty<T>(this IEnumerable<T> self)
        {
            return !self.IsNullOrEmpty();
        }

        public static ReadOnlyCollection<T> ToReadOnlyCollection<T>(this IEnumerable<T> self)
        {
            return new ReadOnlyCollection<T>(self.ToList());
        }

        public static void ForEach<T>(this IEnumerable<T> self, Action<T> action)
        {
            foreach (var item in self)
            {
                action(item);
            }
        }

        /// <summary>
        /// Runs the action for each item of an untyped sequence, each cast to T.
        /// </summary>
        public static void ForEach<T>(this IEnumerable self, Action<T> action)
        {
            foreach (T item in self)
            {
                action(item);
            }
        }

        /// <summary>
        /// Removes the first item that matches; false when none does.
        /// </summary>
        public static bool RemoveFirstWhere<T>(this ICollection<T> self, Func<T, bool> predicate)
        {
            foreach (var item in self)
            {
                if (predicate(item))
                    return self.Remove(item);
            }

            return false;
        }
    }
}
