/*
 * Builds preset expiration policies on top of a factory's fresh CacheItemPolicy. Each method takes
 * a new policy from Create, overwrites the expiration fields and returns it, leaving the other
 * fields as the factory set them.
 */
using System;
using System.Runtime.Caching;

using CyroRex.Data.Caching.Factories;

namespace CyroRex.Data.Caching.Extensions
{
    public static class ICacheItemPolicyFactoryExtensions
    {
        /// <summary>
        /// Absolute expiration is set to infinite because MemoryCache does not accept a policy with
        /// both absolute and sliding expiration set.
        /// </summary>
        public static CacheItemPolicy Create(this ICacheItemPolicyFactory self, TimeSpan slidingExpiration)
        {
            var result = self.Create();


            result.AbsoluteExpiration = ObjectCache.InfiniteAbsoluteExpiration;
            result.SlidingExpiration = slidingExpiration;


            return result;
        }
        public static CacheItemPolicy Create(this ICacheItemPolicyFactory self, DateTimeOffset absoluteExpiration)
        {
            var result = self.Create();


            result.AbsoluteExpiration = absoluteExpiration;
            result.SlidingExpiration = ObjectCache.NoSlidingExpiration;


            return result;
        }
        public static CacheItemPolicy Create(this ICacheItemPolicyFactory self, DateTimeOffset absoluteExpiration, TimeSpan slidingExpiration)
        {
            var result = self.Create();


            result.AbsoluteExpiration = absoluteExpiration;
            result.SlidingExpiration = slidingExpiration;


            return result;
        }



        /// <summary>
        /// Only the absolute field is set; the sliding value is whatever the factory returned.
        /// </summary>
        public static CacheItemPolicy CreateInfinitePolicy(this ICacheItemPolicyFactory self)
        {
            var result = self.Create();


            result.AbsoluteExpiration = ObjectCache.InfiniteAbsoluteExpiration;


            return result;
        }

        /// <summary>
        /// The absolute expiry is the current UTC time, so an entry stored with this policy is
        /// already due to expire; TimeSpan.Zero is the no-sliding value.
        /// </summary>
        public static CacheItemPolicy CreateExpiredPolicy(this ICacheItemPolicyFactory self)
        {
            var result = self.Create();


            result.AbsoluteExpiration = DateTimeOffset.UtcNow;
            result.SlidingExpiration = TimeSpan.Zero;


            return result;
        }
    }
}
