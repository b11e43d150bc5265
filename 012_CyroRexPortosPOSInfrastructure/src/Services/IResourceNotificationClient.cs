/*
 * Subscribes typed handlers to resource changes and reports connection state through IsConnected
 * and IsConnectedChanged, whose argument is a bool.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using System.Threading;
    using System.Threading.Tasks;
    using CyroRex.Data;

    public interface IResourceNotificationClient
    {
        bool IsConnected { get; }

        event System.Action<bool> IsConnectedChanged;

        /// <summary>
        /// TModel has the same class and IModel&lt;string&gt; constraint as ResourceChangedHandler.
        /// The returned token is how the subscription is later cancelled.
        /// </summary>
        Task<IResourceChangedSubscriptionToken> SubscribeAsync<TModel>(
            ResourceChangedSubscriptionRequest request, ResourceChangedHandler<TModel> handler, CancellationToken cancellationToken)
            where TModel : class, IModel<string>;
    }
}
