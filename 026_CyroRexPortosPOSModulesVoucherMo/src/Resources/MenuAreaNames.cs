/*
 * Holds the name string for the voucher lookup menu area.
 */
namespace CyroRex.Portos.POS.Modules.VoucherModule.Resources
{
    public class MenuAreaNames
    {
        public const string VoucherLookupMenu = "VoucherLookupMenu";
    }
}
