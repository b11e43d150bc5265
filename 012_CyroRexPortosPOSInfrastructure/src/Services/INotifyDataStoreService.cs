/*
 * Exposes a Changed event carrying DataStoreChanged, which IUserManager inherits.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using System;

    public interface INotifyDataStoreService
    {
        event EventHandler<DataStoreChanged> Changed;
    }
}
