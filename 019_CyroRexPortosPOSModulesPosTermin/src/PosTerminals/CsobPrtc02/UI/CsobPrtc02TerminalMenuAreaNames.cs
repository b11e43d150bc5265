/*
 * Holds the toolbar menu area name; nameof makes its value match the identifier.
 */
namespace CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.CsobPrtc02.UI
{
    internal static class CsobPrtc02TerminalMenuAreaNames
    {
        public const string CsobPrtc02TerminalToolbarMenu = nameof(CsobPrtc02TerminalToolbarMenu);
    }
}
