/*
 * Marks cache options that apply to the in-memory cache services.
 */
namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    public abstract class DataStoreMemoryCacheOptions : DataStoreCacheOptions
    {
    }
}
