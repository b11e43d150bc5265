/*
 * Settings for a notifying data store: the resource name and its in-memory cache options.
 */
namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    internal class NotificationDataStoreOptions
    {
        public string ResourceName { get; set; } = default!;
        public DataStoreMemoryCachingOptions Caching { get; } = new DataStoreMemoryCachingOptions();
    }
}
