// Stand-in for the maker's CyroRex.Data.DomainModel.IVersionableObject: an object whose version grows with each change.
namespace CyroRex.Data.DomainModel
{
    public interface IVersionableObject
    {
        long GetVersion();
    }
}
