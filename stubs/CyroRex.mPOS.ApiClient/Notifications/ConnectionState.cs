// Stand-in for the Portos notification client's connection states and their changes.
namespace CyroRex.Portos.Notifications.Client
{
    public enum ConnectionState
    {
        Disconnected,
        Connecting,
        Connected,
        Disconnecting,
        Suspended,
    }

    public class ConnectionStateChange
    {
        public ConnectionStateChange(ConnectionState oldState, ConnectionState newState)
        {
            OldState = oldState;
            NewState = newState;
        }

        public ConnectionState OldState { get; }

        public ConnectionState NewState { get; }
    }
}
