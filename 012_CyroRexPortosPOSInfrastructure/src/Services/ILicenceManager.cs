/*
 * Gives the product licence asynchronously and offers an event for licence changes, so callers can
 * read it once and then subscribe.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using CyroRex.mPOS.Core.Models;

    public interface ILicenceManager
    {
        event EventHandler<LicenceChangedEventArgs> LicenceChanged;

        Task<ProductLicence> GetLicenceAsync(CancellationToken cancellationToken);
    }
}
