/*
 * Options for the in-memory query-result cache, adding nothing to the shared settings.
 */
namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    public class DataStoreQueryResultMemoryCacheOptions : DataStoreMemoryCacheOptions
    {
    }
}
