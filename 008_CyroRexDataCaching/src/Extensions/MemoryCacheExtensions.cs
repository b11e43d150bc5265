/*
 * Adds Clear to any MemoryCache, emptying it by trimming 100 percent of its entries.
 */
using System;
using System.Runtime.Caching;

namespace CyroRex.Data.Caching.Extensions
{
    public static class MemoryCacheExtensions
    {
        public static void Clear(this MemoryCache self)
        {
            self.Trim(100);
        }
    }
}
