/*
 * Adapts the notification client's untyped resource-changed callback to a typed POS handler.
 * Invoke converts each incoming notification into a ResourceChangedNotification<TModel>, runs the
 * filter on that typed copy and calls the handler only when the filter returns true.
 */
using System;
using System.Linq;
using CyroRex.Collections.Extensions;
using CyroRex.Data;
using CyroRex.mPOS.Core.Interfaces;
using CyroRex.Portos.Notifications.Client;
using CyroRex.Portos.POS.Infrastructure.Events;
using CyroRex.Portos.POS.Infrastructure.Services;

namespace CyroRex.Portos.POS.Modules.NotificationModule
{
    internal class ResourceChangedNotificationHandlerInvoker<TModel>
        where TModel : class, IModel<string>
    {
        private readonly ResourceChangedNotificationFilter<TModel> filter;
        private readonly ResourceChangedHandler<TModel> handler;

        /// <summary>
        /// Uses a filter that accepts every notification, so the handler sees all of them.
        /// </summary>
        public ResourceChangedNotificationHandlerInvoker(ResourceChangedHandler<TModel> handler)
            : this(filter: (_ => true), handler)
        {
        }

        public ResourceChangedNotificationHandlerInvoker(ResourceChangedNotificationFilter<TModel> filter, ResourceChangedHandler<TModel> handler)
        {
            this.filter = filter ?? throw new ArgumentNullException(nameof(filter));
            this.handler = handler ?? throw new ArgumentNullException(nameof(handler));
        }

        public void Invoke(ResourceChangedNotification notification)
        {
            // Conversion runs before the filter, so a null notification throws
            // ArgumentNullException even with the accepting default filter.
            var notification1 = CreateResourceChangedNotification(notification);
            if (this.filter(notification1))
            {
                this.handler(notification1);
            }
        }

        private static ResourceChangedNotification<TModel> CreateResourceChangedNotification(ResourceChangedNotification notification)
        {
            if (notification == null)
            {
                throw new ArgumentNullException(nameof(notification));
            }

            // A null resource list stays null here, and the resource info below then also stays
            // null unless the payload carries its own.
            var readOnlyResources = notification.Payload.Resources?.Cast<TModel>().ToReadOnlyCollection();
            // Resource info from the payload wins; only when it is null is one entry built per
            // cast resource from the resource name, so two resources give two entries.
            var readOnlyResourceInfo = notification.Payload.ResourceInfo ?? readOnlyResources?.Select(r => ResourceInfo.Create(notification.Payload.ResourceName, r)).ToReadOnlyCollection();

            return new ResourceChangedNotification<TModel>(
                notification.Payload.ResourceName,
                notification.Payload.User,
                notification.Payload.ResourceAction,
                readOnlyResourceInfo,
                readOnlyResources);
        }
    }
}
