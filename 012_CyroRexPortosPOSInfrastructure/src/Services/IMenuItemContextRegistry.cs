/*
 * Registers menu item contexts in batches under a menu name and gives back the registrations for a
 * name.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using System.Collections.Generic;
    using CyroRex.Portos.POS.Infrastructure.Models;

    public interface IMenuItemContextRegistry
    {
        void Register(string menuName, IEnumerable<MenuItemContext> menuItems);

        IEnumerable<MenuItemContext> GetRegistrations(string menuName);
    }
}
