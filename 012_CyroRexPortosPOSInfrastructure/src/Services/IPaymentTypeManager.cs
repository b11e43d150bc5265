/*
 * Looks up payment types by query, by active state or by byte id. Cash and credit card have
 * dedicated calls, so callers need not know their ids.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using CyroRex.mPOS.Core.Models;
    using CyroRex.mPOS.Core.Models.Queries;

    public interface IPaymentTypeManager
    {
        Task<IReadOnlyList<PaymentType>> GetAllAsync(PaymentTypeQuery query, CancellationToken token);

        Task<IReadOnlyList<PaymentType>> GetAllActiveAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Payment types are keyed by a byte, so ids range from 0 to 255.
        /// </summary>
        Task<PaymentType> GetAsync(byte id, CancellationToken token);

        Task<PaymentType> GetCashAsync(CancellationToken token);

        Task<PaymentType> GetCreditCardAsync(CancellationToken token);
    }
}
