// Stand-in for the maker's CyroRex.Reflection.Extensions default-value checks.
using System;
using System.Collections.Generic;

namespace CyroRex.Reflection.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// True for null and for the default value of the object's runtime value type (0, Guid.Empty...).
        /// </summary>
        public static bool HasDefaultValue(this object self)
        {
            if (self == null)
                return true;

            var type = self.GetType();
            return type.IsValueType && self.Equals(Activator.CreateInstance(type));
        }

        public static bool EqualsDefaultValue<T>(this T self)
        {
            return EqualityComparer<T>.Default.Equals(self, default(T));
        }
    }
}
