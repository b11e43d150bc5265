/*
 * Options for the in-memory query-count cache, adding nothing to the shared settings.
 */
namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    public class DataStoreQueryCountResultMemoryCacheOptions : DataStoreMemoryCacheOptions
    {
    }
}
