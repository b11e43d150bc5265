/*
 * Holds menus that can be enumerated or reached by name through the indexer, TryGet or a name
 * check. It raises collection-change notifications, and Remove accepts either a menu or its name.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using System.Collections.Generic;
    using System.Collections.Specialized;

    public interface IMenuCollection : IEnumerable<IMenu>, INotifyCollectionChanged
    {
        IMenu this[string menuName] { get; }

        void Add(IMenu menu);

        bool Remove(IMenu menu);

        bool Remove(string menuName);

        bool TryGet(string menuName, out IMenu menu);

        bool ContainsMenuWithName(string menuName);
    }
}
