// Stand-in for the maker's CyroRex.Data.Extensions: helpers on models.
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyroRex.Data.Extensions
{
    public static class ModelExtensions
    {
        /// <summary>
        /// A model is new while it has no ID: null, empty, or the default value of its type.
        /// </summary>
        public static bool IsNew(this IModel self)
        {
            if (self == null)
                throw new ArgumentNullException(nameof(self));

            var id = self.GetId();
            return id == null
                || id is string s && s.Length == 0
                || id.GetType().IsValueType && id.Equals(Activator.CreateInstance(id.GetType()));
        }

        /// <summary>
        /// Clones each item into a new list.
        /// </summary>
        public static List<T> DeepClone<T>(this IEnumerable<T> self)
            where T : IDeepCloneable<T>
        {
            if (self == null)
                throw new ArgumentNullException(nameof(self));

            return self.Select(i => i.DeepClone()).ToList();
        }
    }
}
