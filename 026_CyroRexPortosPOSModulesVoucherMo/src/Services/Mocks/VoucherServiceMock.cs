/*
 * Answers voucher calls from fixed in-memory data without a server. FindAsync knows three codes,
 * one for each voucher state. ActivateAsync and DeactivateAsync return a freshly built voucher in
 * the matching state for any code. User names and cancellation tokens are ignored, and nothing is
 * remembered between calls.
 */
namespace CyroRex.Portos.POS.Modules.VoucherModule.Services.Mocks
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using CyroRex.Portos.POS.Modules.VoucherModule.Models;

    internal class VoucherServiceMock : IVoucherService
    {
        public Task<Voucher> ActivateAsync(string code, string userName, CancellationToken cancellationToken)
        {
            return Task.FromResult(this.GetActivatedVoucher(code));
        }

        public Task<Voucher> DeactivateAsync(string code, string userName, CancellationToken cancellationToken)
        {
            return Task.FromResult(this.GetDeactivatedVoucher(code));
        }

        /// <summary>
        /// Only test1, test2 and test3 are recognised; any other code throws, with a message that
        /// lists them.
        /// </summary>
        public Task<Voucher> FindAsync(string code, string userName, CancellationToken cancellationToken)
        {
            Voucher voucher;

            if (code == "test1")
            {
                // not activated
                voucher = this.GetNonactivatedVoucher(code);
            }
            else if (code == "test2")
            {
                // activated
                voucher = this.GetActivatedVoucher(code);
            }
            else if (code == "test3")
            {
                // deactivated
                voucher = this.GetDeactivatedVoucher(code);
            }
            else
            {
                throw new InvalidOperationException("Toto je mock service. Skúste test1 pre neaktivovany, test2 pre aktivovany alebo test3 pre deaktivovany voucher.");
            }

            return Task.FromResult(voucher);
        }

        /// <summary>
        /// Builds an absolute voucher worth 5, not activated and not used, with no expiration date;
        /// it passes the checks in Voucher.Activate.
        /// </summary>
        private Voucher GetNonactivatedVoucher(string code)
        {
            return new Voucher
            {
                Code = code,
                Discount = 5,
                DiscountType = DiscountType.Absolute,
                IsActivated = false,
                IsUsed = false
            };
        }

        /// <summary>
        /// Builds a voucher that is activated, unused and expires one year from now, so
        /// Voucher.ApplyDiscount accepts it on a ticket that does not yet hold it and, since it is
        /// absolute, adds an item priced -5.
        /// </summary>
        private Voucher GetActivatedVoucher(string code)
        {
            return new Voucher
            {
                ActivatedAt = DateTime.Now,
                ActivatedBy = "activator",
                DeactivatedAt = null,
                DeactivatedBy = null,
                ExpirationDate = DateTime.Now.AddYears(1),
                Code = code,
                Discount = 5,
                DiscountType = DiscountType.Absolute,
                IsActivated = true,
                IsUsed = false
            };
        }

        /// <summary>
        /// Builds a voucher activated ten minutes ago and deactivated now; IsUsed is true, so
        /// Voucher refuses both to activate and to apply it.
        /// </summary>
        private Voucher GetDeactivatedVoucher(string code)
        {
            return new Voucher
            {
                ActivatedAt = DateTime.Now.AddMinutes(-10),
                ActivatedBy = "activator",
                DeactivatedAt = DateTime.Now,
                DeactivatedBy = "deactivator",
                ExpirationDate = DateTime.Now.AddMinutes(-10).AddYears(1),
                Code = code,
                Discount = 5,
                DiscountType = DiscountType.Absolute,
                IsActivated = true,
                IsUsed = true
            };
        }
    }
}
