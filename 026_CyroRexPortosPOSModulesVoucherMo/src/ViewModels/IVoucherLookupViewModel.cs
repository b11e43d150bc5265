/*
 * Exposes the bindable surface of the voucher lookup screen: the search text, the voucher found,
 * and commands to find, activate, apply or clear it and to go back.
 */
namespace CyroRex.Portos.POS.Modules.VoucherModule.ViewModels
{
    using System.Windows.Input;
    using CyroRex.Portos.POS.Modules.VoucherModule.Models;

    public interface IVoucherLookupViewModel
    {
        string Search { get; set; }

        Voucher Voucher { get; }

        bool HasVoucher { get; }

        ICommand GoBackCommand { get; }

        ICommand FindVoucherCommand { get; }

        ICommand ApplyVoucherCommand { get; }

        ICommand ActivateVoucherCommand { get; }

        ICommand ClearVoucherCommand { get; }

        ICommand WidgetCommand { get; }
    }
}
