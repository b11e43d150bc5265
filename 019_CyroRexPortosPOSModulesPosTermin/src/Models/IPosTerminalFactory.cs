/*
 * Checks whether module settings fit, and builds a terminal from those settings.
 */
using CyroRex.Portos.POS.Modules.PosTerminalModule.Configuration;

namespace CyroRex.Portos.POS.Modules.PosTerminalModule.Models
{
    internal interface IPosTerminalFactory
    {
        bool CanCreate(PosTerminalModuleSettings settings);

        IPosTerminal Create(PosTerminalModuleSettings settings);
    }
}
