/*
 * Observable collection of grouped input bindings that can add or remove single items or drop a
 * whole group by name; its changes are reported through INotifyCollectionChanged.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace CyroRex.Portos.POS.Infrastructure.Services
{
    public interface IGroupedInputBindingCollection : IEnumerable<IGroupedInputBinding>, INotifyCollectionChanged
    {
        void Add(IGroupedInputBinding item);
        void Remove(IGroupedInputBinding item);
        bool ContainsGroup(string groupName);
        void RemoveByGroupName(string groupName);
        void Clear();
    }
}
