// Stand-in for the maker's CyroRex.Common.Extensions object helpers.
using System;

namespace CyroRex.Common.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Applies the function to a non-null object; a null object gives the default of the result.
        /// </summary>
        public static TResult IfNotNull<T, TResult>(this T self, Func<T, TResult> func)
        {
            return self == null ? default(TResult) : func(self);
        }
    }
}
