/*
 * Holds one options object per in-memory cache. Each is created here and is read-only, so callers
 * change settings on it rather than replace it.
 */
namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    public class DataStoreMemoryCachingOptions
    {
        public DataStoreModelMemoryCacheOptions ModelCache { get; } = new DataStoreModelMemoryCacheOptions();
        public DataStoreQueryResultMemoryCacheOptions QueryResultCache { get; } = new DataStoreQueryResultMemoryCacheOptions();
        public DataStoreQueryCountResultMemoryCacheOptions QueryCountResultCache { get; } = new DataStoreQueryCountResultMemoryCacheOptions();
    }
}
