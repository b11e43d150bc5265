/*
 * Options for the in-memory model cache, adding nothing to the shared settings.
 */
namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    public class DataStoreModelMemoryCacheOptions : DataStoreMemoryCacheOptions
    {
    }
}
