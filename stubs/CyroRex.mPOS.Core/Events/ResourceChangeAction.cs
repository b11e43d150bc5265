// Stand-in for the product's CyroRex.mPOS.Core.Events.ResourceChangeAction: what happened to the resources a change notification names.
namespace CyroRex.mPOS.Core.Events
{
    /// <summary>
    /// The parts name the three actions in three ways (Created/Updated/Deleted where
    /// notifications arrive, Create/Update/Delete where the stores raise them, Added/Removed in
    /// the product list); the other names stand for the same three values.
    /// </summary>
    public enum ResourceChangeAction
    {
        Created,
        Updated,
        Deleted,
        Create = Created,
        Update = Updated,
        Delete = Deleted,
        Added = Created,
        Removed = Deleted,
    }
}
