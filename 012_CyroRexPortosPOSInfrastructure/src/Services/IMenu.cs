/*
 * A named menu. Items are added from a MenuItemContext, which returns the created IMenuItem, and
 * removed by instance. ItemsChanged reports these changes.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using CyroRex.Portos.POS.Infrastructure.Models;

    public interface IMenu
    {
        event NotifyCollectionChangedEventHandler ItemsChanged;

        IEnumerable<IMenuItem> Items { get; }

        string Name { get; }

        IMenuItem AddItem(MenuItemContext menuItemContext);

        void RemoveItem(IMenuItem item);
    }
}
