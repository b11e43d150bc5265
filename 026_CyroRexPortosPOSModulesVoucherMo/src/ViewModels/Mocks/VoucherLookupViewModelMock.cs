/*
 * Implements IVoucherLookupViewModel with plain settable properties and no behavior. The commands
 * stay null unless something assigns them. The constructor preloads a VoucherMock, so HasVoucher
 * starts out true and a view bound to this class has a voucher to show.
 */
using CyroRex.Portos.POS.Modules.VoucherModule.Models;
using System.Windows.Input;

namespace CyroRex.Portos.POS.Modules.VoucherModule.ViewModels.Mocks
{
    public class VoucherLookupViewModelMock : IVoucherLookupViewModel
    {
        #region Commands (Mocked)

        public ICommand ClearVoucherCommand { get; set; }
        public ICommand FindVoucherCommand { get; set; }
        public ICommand ActivateVoucherCommand { get; set; }
        public ICommand ApplyVoucherCommand { get; set; }
        public ICommand GoBackCommand { get; set; }

        #endregion

        #region Constructors
        public VoucherLookupViewModelMock()
        {
            // Without this, Voucher would be null and HasVoucher false, so any voucher details in
            // the view would stay empty.
            Voucher = new VoucherMock();
        }

        #endregion

        #region Properties - Form

        public string Search { get; set; }
        public Voucher Voucher { get; set; }

        #endregion

        public ICommand WidgetCommand { get; set; }
        public bool HasVoucher => Voucher is not null;

    }
}
