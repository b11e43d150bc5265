/*
 * Lifecycle states of a connection, including reconnecting and suspended.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    public enum ConnectionState
    {
        Connecting,
        Connected,
        Reconnecting,
        Disconnecting,
        Disconnected,
        Suspended
    }
}
