/*
 * Holds the view name constant; its string value equals its own identifier.
 */
namespace CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.CsobPrtc02.UI
{
    internal static class CsobPrtc02TerminalViewNames
    {
        public const string CsobPrtc02TerminalView = nameof(CsobPrtc02TerminalView);
    }
}
