/*
 * Kinds of data store change. The verb and past-tense names are aliases, so Create, Created and
 * Added all compare equal, and so on for each group.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    public enum DataStoreChangeAction
    {
        Added,
        Replaced,
        Removed,
        Reset,

        Create = Added,
        Created = Added,
        Update = Replaced,
        Updated = Replaced,
        Modified = Replaced,
        Delete = Removed,
        Deleted = Removed
    }
}
