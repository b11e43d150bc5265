/*
 * Holds the view name constant, whose value equals its own identifier.
 */
namespace CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.BririBex.UI
{
    internal static class AxaTerminalViewNames
    {
        public const string AxaTerminalView = nameof(AxaTerminalView);
    }
}
