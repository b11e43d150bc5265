/*
 * Defines the voucher server calls: each method takes a voucher code and a user name and returns
 * the voucher's state after the call, through either VoucherService or VoucherServiceMock.
 */
namespace CyroRex.Portos.POS.Modules.VoucherModule.Services
{
    using System.Threading;
    using System.Threading.Tasks;
    using CyroRex.Portos.POS.Modules.VoucherModule.Models;

    public interface IVoucherService
    {
        Task<Voucher> ActivateAsync(string code, string userName, CancellationToken cancellationToken);

        Task<Voucher> DeactivateAsync(string code, string userName, CancellationToken cancellationToken);

        Task<Voucher> FindAsync(string code, string userName, CancellationToken cancellationToken);
    }
}
