// Stand-in for the Portos notifications' resource-change payload: which resources of a kind changed, how, and by whom.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CyroRex.mPOS.Core.Events;
using CyroRex.mPOS.Core.Interfaces;
using CyroRex.mPOS.Core.Models.Security;

namespace CyroRex.Portos.Notifications.Core
{
    public class ResourceChangedNotificationPayload
    {
        public ResourceChangedNotificationPayload(string resourceName, UserIdentity user, ResourceChangeAction resourceAction, IList resources)
        {
            ResourceName = resourceName;
            User = user;
            ResourceAction = resourceAction;
            Resources = resources;
            ResourceInfo = resources?.Cast<object>().Select(r => CyroRex.mPOS.Core.Interfaces.ResourceInfo.Create(resourceName, r)).ToList();
        }

        public string ResourceName { get; }

        /// <summary>The user and device whose call made the change.</summary>
        public UserIdentity User { get; }

        public ResourceChangeAction ResourceAction { get; }

        /// <summary>The name, ID and version of each changed resource.</summary>
        public IReadOnlyList<ResourceInfo> ResourceInfo { get; }

        /// <summary>The changed resources as they stand after the change, read as the subscriber's model type.</summary>
        public IList Resources { get; }
    }
}
