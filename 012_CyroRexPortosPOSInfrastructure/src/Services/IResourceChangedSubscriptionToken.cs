/*
 * Handle for one resource-change subscription: it keeps the request, tells whether unsubscribing
 * was asked for, and unsubscribes asynchronously.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using System.Threading;
    using System.Threading.Tasks;

    public interface IResourceChangedSubscriptionToken
    {
        ResourceChangedSubscriptionRequest Request { get; }

        bool IsUnsubscribeRequested { get; }

        Task UnsubscribeAsync(CancellationToken cancellationToken);
    }
}
