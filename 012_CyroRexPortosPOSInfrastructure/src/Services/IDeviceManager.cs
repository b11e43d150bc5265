/*
 * Looks up a cash register device by its name, asynchronously and cancellably.
 */
using CyroRex.mPOS.Core.Models;
using System.Threading;
using System.Threading.Tasks;

namespace CyroRex.Portos.POS.Infrastructure.Services
{
    public interface IDeviceManager
    {
        Task<CashRegisterDevice> GetCashRegisterByNameAsync(string deviceName, CancellationToken token);
    }
}
