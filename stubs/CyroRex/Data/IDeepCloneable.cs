// Stand-in for the maker's CyroRex.Data.IDeepCloneable: an object that copies itself with all it holds.
namespace CyroRex.Data
{
    public interface IDeepCloneable
    {
        object DeepClone();
    }

    public interface IDeepCloneable<T> : IDeepCloneable
    {
        new T DeepClone();
    }
}
