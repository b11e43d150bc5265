/*
 * Carries one change of a data store: the resource name, the user, the action, and either the keys
 * of the changed resources or the changed models themselves. The public constructor fills only the
 * keys and Create fills only the models, so at most one of the two lists is set. GetResourceInfo
 * gives consumers keys in both cases, reading them off the models when no keys were passed.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using CyroRex.Data;
    using CyroRex.mPOS.Core.Events;
    using CyroRex.mPOS.Core.Interfaces;
    using CyroRex.mPOS.Core.Models.Security;

    /// <summary>
    /// A change of a data store: the resources changed, or only their keys when the resources
    /// themselves are not known.
    /// </summary>
    public sealed class DataStoreChanged : EventArgs
    {
        public DataStoreChanged(string resourceName, UserIdentity user, DataStoreChangeAction action, IReadOnlyList<ResourceInfo> resourceInfo)
            : this(resourceName, user, action, resourceInfo, null)
        {
        }

        /// <summary>
        /// Every instance is built here; keeping it private means outside callers can set keys or
        /// models but never both.
        /// </summary>
        private DataStoreChanged(string resourceName, UserIdentity user, DataStoreChangeAction action, IReadOnlyList<ResourceInfo> resourceInfo, IReadOnlyList<IModel<string>> resources)
        {
            ResourceName = resourceName;
            User = user;
            Action = action;
            ResourceInfo = resourceInfo;
            Resources = resources;
        }

        public string ResourceName { get; }

        public UserIdentity User { get; }

        public DataStoreChangeAction Action { get; }

        public IReadOnlyList<ResourceInfo> ResourceInfo { get; }

        public IReadOnlyList<IModel<string>> Resources { get; }

        public static DataStoreChanged Create(string resourceName, UserIdentity user, DataStoreChangeAction action, IReadOnlyList<IModel<string>> resources)
        {
            // Without models, an instance from Create would carry neither models nor keys.
            if (resources is null)
                throw new ArgumentNullException(nameof(resources));

            return new DataStoreChanged(resourceName, user, action, null, resources);
        }

        /// <summary>
        /// The keys of the changed resources, read off the resources when only they are known.
        /// </summary>
        public IReadOnlyList<ResourceInfo> GetResourceInfo()
        {
            // The full namespace is needed because a bare ResourceInfo here would name the
            // property. For example, with no keys and two models, two keys are built under
            // ResourceName. If both lists are null, an empty array is returned, so callers need no
            // null check. The list is rebuilt on each call.
            return ResourceInfo
                ?? Resources?.Select(r => mPOS.Core.Interfaces.ResourceInfo.Create(ResourceName, r)).ToList()
                ?? (IReadOnlyList<ResourceInfo>)new ResourceInfo[0];
        }
    }
}
