/*
 * Predicate deciding whether a typed resource-changed notification reaches its handler; returning
 * false drops it.
 */
using CyroRex.Data;
using CyroRex.Portos.POS.Infrastructure.Events;

namespace CyroRex.Portos.POS.Modules.NotificationModule
{
    internal delegate bool ResourceChangedNotificationFilter<TModel>(ResourceChangedNotification<TModel> notification)
        where TModel : class, IModel<string>;
}
