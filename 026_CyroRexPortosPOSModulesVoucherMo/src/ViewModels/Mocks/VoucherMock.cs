/*
 * A Voucher subclass whose constructor fills in fixed sample values: an activated, unused voucher
 * with an absolute discount of 20, activated now and expiring 365 days from now.
 */
using CyroRex.Portos.POS.Modules.VoucherModule.Models;
using System;

namespace CyroRex.Portos.POS.Modules.VoucherModule.ViewModels.Mocks
{
    public class VoucherMock : Voucher
    {
        #region Constructors

        public VoucherMock()
        {
            ActivatedAt = DateTime.Now;
            ActivatedBy = "Predajňa Banská Bystrica";
            Code = "7h15-154n-c0d3-0f7h-15v0-uch3r";
            Discount = 20;
            IsActivated = true;
            IsUsed = false;
            DiscountType = DiscountType.Absolute;
            ExpirationDate = DateTime.Now.AddDays(365);
        }

        #endregion
    }
}
