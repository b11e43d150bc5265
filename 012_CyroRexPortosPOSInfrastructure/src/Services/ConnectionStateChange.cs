/*
 * Holds the connection state after a change and the state before it; the new state comes first in
 * the constructor.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    public sealed class ConnectionStateChange
    {
        public ConnectionStateChange(ConnectionState newState, ConnectionState oldState)
        {
            NewState = newState;
            OldState = oldState;
        }

        public ConnectionState NewState { get; }

        public ConnectionState OldState { get; }
    }
}
