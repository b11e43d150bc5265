/*
 * Declares the reasons a cache entry can change and a generic key-value cache contract to look up,
 * store, remove and clear entries; values must be reference types.
 */
namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    public enum CacheChangedReason
    {
        Added       = 0,
        Replaced    = 1,
        Removed     = 2,
        Expired     = 3,
        Evicted     = 4,
    }

    public interface ICacheService<TKey, TValue>
        where TValue : class
    {
        bool TryGet(TKey key, out TValue value);
        void Set(TKey key, TValue value);
        bool TryRemove(TKey key, out TValue value);
        void Clear();
    }
}
