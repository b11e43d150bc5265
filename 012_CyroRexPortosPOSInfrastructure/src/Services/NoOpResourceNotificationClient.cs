namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// The client in use while notifications are off: never connected, and a subscription
    /// yields no token, so nothing is ever delivered.
    /// </summary>
    public sealed class NoOpResourceNotificationClient : IResourceNotificationClient
    {
        public bool IsConnected => false;

        public event Action<bool> IsConnectedChanged
        {
            add { }
            remove { }
        }

        public Task<IResourceChangedSubscriptionToken> SubscribeAsync<TModel>(ResourceChangedSubscriptionRequest request, ResourceChangedHandler<TModel> handler, CancellationToken cancellationToken)
            where TModel : class, CyroRex.Data.IModel<string>
        {
            return Task.FromResult<IResourceChangedSubscriptionToken>(null);
        }
    }
}
