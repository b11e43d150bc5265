namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    public abstract class DataStoreCacheOptions
    {
        /// <summary>
        /// When false, the options do not turn caching off by themselves; switching happens in
        /// EnablableDataStoreCaching.
        /// </summary>
        public bool Enabled { get; set; }
        /// <summary>
        /// Passed on unchanged as the LRU cache capacity; nothing sets it per store, so each cache
        /// holds up to 1000 entries.
        /// </summary>
        public int MaxSize { get; set; } = 1000;
    }
}
