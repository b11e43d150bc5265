// Stand-in for the maker's CyroRex.Data.IModel: a model that knows its own ID.
namespace CyroRex.Data
{
    public interface IModel
    {
        object GetId();
    }

    public interface IModel<TKey> : IModel
    {
        new TKey GetId();
    }
}
