// Stand-in for the maker's CyroRex.Data.DomainModel.DomainObject: the base of observable domain objects.
namespace CyroRex.Data.DomainModel
{
    public abstract class DomainObject : NotificationObject
    {
    }
}
