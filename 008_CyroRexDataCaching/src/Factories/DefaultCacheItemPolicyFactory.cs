using System.Runtime.Caching;

namespace CyroRex.Data.Caching.Factories
{
    /// <summary>
    /// A single shared factory that gives a plain policy with the library's defaults.
    /// </summary>
    public sealed class DefaultCacheItemPolicyFactory : ICacheItemPolicyFactory
    {
        private static readonly DefaultCacheItemPolicyFactory instance = new DefaultCacheItemPolicyFactory();



        public static DefaultCacheItemPolicyFactory Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// A new policy is made on each call, because callers may change the policy they
        /// receive.
        /// </summary>
        public CacheItemPolicy Create()
        {
            return new CacheItemPolicy();
        }
    }
}
