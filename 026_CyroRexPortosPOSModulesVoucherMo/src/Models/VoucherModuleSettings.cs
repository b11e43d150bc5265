/*
 * Gives typed access to the voucher module's settings, read by key from the base module settings.
 * Strings default to null and the VAT category to 0, and VoucherService rejects a missing address
 * or key.
 */
namespace CyroRex.Portos.POS.Modules.VoucherModule.Models
{
    using CyroRex.Portos.POS.Infrastructure.Models;

    public sealed class VoucherModuleSettings : PosModuleSettings
    {
        public VoucherModuleSettings(PosModuleSettings baseSettings)
            : base(baseSettings)
        {
        }

        public string UserName => this.GetValue<string>("UserName", null);
        public string ServerBaseAddress => this.GetValue<string>("ServerBaseAddress", null);
        public string ApiKey => this.GetValue<string>("ApiKey", null);
        public int VoucherVatCategory => this.GetValue<int>("VoucherVatCategory", 0);
    }
}
