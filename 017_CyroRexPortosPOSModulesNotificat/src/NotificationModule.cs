/*
 * A Prism module whose Initialize takes the notification client exposed by the injected
 * PortosClient and registers a ResourceNotificationClient built around it as the container's
 * IResourceNotificationClient. Code resolving that interface from this container gets the instance
 * only after Initialize has run.
 */
using CyroRex.Portos.POS.Infrastructure.Models;
using CyroRex.Portos.POS.Infrastructure.Services;
using Prism.Modularity;
using System;
using Unity;
using Unity.Lifetime;
using Unity.Resolution;
using CyroRex.mPOS.ApiClient;

namespace CyroRex.Portos.POS.Modules.NotificationModule
{
    [Module(ModuleName = "Notification")]
    public class NotificationModule : PosModule
    {
        private readonly IUnityContainer container;
        private readonly PortosClient portosClient;

        public NotificationModule(PortosClient portosClient, IUnityContainer container)
        {
            this.portosClient = portosClient ?? throw new ArgumentNullException(nameof(portosClient));
            this.container = container ?? throw new ArgumentNullException(nameof(container));
        }

        public override void Initialize()
        {
            {
                var notificationClient = this.portosClient.Notifications;
                // The override name comes from nameof on the local variable, so it matches the
                // constructor parameter notificationClient only while both names stay the same;
                // renaming either leaves the container to resolve PortosNotificationClient on its
                // own.
                var client = this.container.Resolve<ResourceNotificationClient>(
                   new ParameterOverride(nameof(notificationClient), notificationClient));
                // ContainerControlledLifetimeManager keeps this one instance for every later
                // resolve, so all consumers share its connection state and subscribe lock.
                this.container.RegisterInstance(typeof(IResourceNotificationClient), client, new ContainerControlledLifetimeManager());
            }
        }
    }
}
