/*
 * Holds the name string for the voucher lookup view.
 */
namespace CyroRex.Portos.POS.Modules.VoucherModule.Resources
{
    internal class ViewNames
    {
        public const string VoucherLookupView = "VoucherLookupView";
    }
}
