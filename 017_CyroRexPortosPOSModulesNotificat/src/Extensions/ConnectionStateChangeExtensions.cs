/*
 * Translates the notification client's connection state into the POS infrastructure's own
 * connection state, so state changes can be published in POS terms.
 */
using System;
using CyroRex.Portos.Notifications;

namespace CyroRex.Portos.POS.Modules.NotificationModule.Extensions
{
    internal static class ConnectionStateChangeExtensions
    {
        public static Infrastructure.Services.ConnectionState ToPosConnectionState(this Notifications.Client.ConnectionState self)
        {
            switch (self)
            {
                case Notifications.Client.ConnectionState.Connected:
                    return Infrastructure.Services.ConnectionState.Connected;
                case Notifications.Client.ConnectionState.Disconnected:
                    return Infrastructure.Services.ConnectionState.Disconnected;
                case Notifications.Client.ConnectionState.Suspended:
                    return Infrastructure.Services.ConnectionState.Suspended;
                case Notifications.Client.ConnectionState.Disconnecting:
                    return Infrastructure.Services.ConnectionState.Disconnecting;
                case Notifications.Client.ConnectionState.Connecting:
                    return Infrastructure.Services.ConnectionState.Connecting;
                // Any value not matched above, such as an undefined integer cast to the enum,
                // throws NotImplementedException, so a caller publishing a state change fails
                // instead of getting a default state.
                default:
                    throw new NotImplementedException();
            }
        }
    }
}
