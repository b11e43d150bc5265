using System.Collections.Generic;
using CyroRex.Data;
using CyroRex.mPOS.Core.Events;
using CyroRex.mPOS.Core.Interfaces;
using CyroRex.mPOS.Core.Models.Security;
using Prism.Events;

namespace CyroRex.Portos.POS.Infrastructure.Events
{
    /// <summary>
    /// Resources of one kind that changed, how, and by whom. Either the resources themselves or
    /// only their keys (ResourceInfo) may be known.
    /// </summary>
    public sealed class ResourceChangedNotification<TModel>
        where TModel : class, IModel<string>
    {
        public ResourceChangedNotification(string resourceName, UserIdentity user, ResourceChangeAction resourceAction,
            IReadOnlyList<ResourceInfo> resourceInfo, IReadOnlyList<TModel> resources)
        {
            ResourceName = resourceName;
            User = user;
            ResourceAction = resourceAction;
            ResourceInfo = resourceInfo;
            Resources = resources;
        }

        public string ResourceName { get; }

        public UserIdentity User { get; }

        public ResourceChangeAction ResourceAction { get; }

        public IReadOnlyList<ResourceInfo> ResourceInfo { get; }

        public IReadOnlyList<TModel> Resources { get; }
    }

    /// <summary>
    /// Published by a data store when resources of its kind changed, here or elsewhere.
    /// </summary>
    public sealed class ResourceChangedNotificationEvent<TModel> : PubSubEvent<ResourceChangedNotification<TModel>>
        where TModel : class, IModel<string>
    {
    }
}
