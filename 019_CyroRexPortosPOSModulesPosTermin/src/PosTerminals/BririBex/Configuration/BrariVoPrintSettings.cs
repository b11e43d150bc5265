/*
 * Two print flags: whether to print a merchant receipt and closures.
 */
namespace CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.BririBex.Configuration
{
    internal sealed class BrariVoPrintSettings
    {
        public bool PrintMerchantReceipt { get; set; }
        public bool PrintClosures { get; set; }
    }
}
