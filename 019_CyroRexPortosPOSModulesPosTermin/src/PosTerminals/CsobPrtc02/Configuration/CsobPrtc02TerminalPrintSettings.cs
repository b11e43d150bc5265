/*
 * Holds the two printing switches for the terminal; the view model in this document reads only
 * PrintClosures.
 */
namespace CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.CsobPrtc02.Configuration
{
    internal sealed class CsobPrtc02TerminalPrintSettings
    {
        public bool PrintMerchantReceipt { get; set; }

        public bool PrintClosures { get; set; }
    }
}
