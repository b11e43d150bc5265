/*
 * Holds the toolbar menu area name, whose value equals its own identifier.
 */
namespace CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.BririBex.UI
{
    internal static class AxaTerminalMenuAreaNames
    {
        public const string AxaTerminalToolbarMenu = nameof(AxaTerminalToolbarMenu);
    }
}
