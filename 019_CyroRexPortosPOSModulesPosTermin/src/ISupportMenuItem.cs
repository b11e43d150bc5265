/*
 * Lets a component register its own buttons with a menu manager.
 */
using CyroRex.Portos.POS.Infrastructure.Services;

namespace CyroRex.Portos.POS.Modules.PosTerminalModule
{
    internal interface ISupportMenuItem
    {
        void RegisterMenuButtons(IMenuManager menuManager);
    }
}
