/*
 * Exposes the menu collection and registers item contexts per menu name. RegisterMenuItem returns
 * the manager, so calls can chain.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using CyroRex.Portos.POS.Infrastructure.Models;

    public interface IMenuManager
    {
        IMenuCollection Menus { get; }

        IMenuManager RegisterMenuItem(string menuName, MenuItemContext menuItemContext);
    }
}
