/*
 * Receives a typed resource-change notification. TModel must be a class implementing
 * IModel<string>.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using CyroRex.Data;
    using CyroRex.Portos.POS.Infrastructure.Events;

    public delegate void ResourceChangedHandler<TModel>(ResourceChangedNotification<TModel> notification)
        where TModel : class, IModel<string>;
}
