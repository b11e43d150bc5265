/*
 * Supplies fresh CacheItemPolicy objects for the preset extension methods to fill in.
 */
using System.Runtime.Caching;

namespace CyroRex.Data.Caching.Factories
{
    public interface ICacheItemPolicyFactory
    {
        CacheItemPolicy Create();
    }
}
