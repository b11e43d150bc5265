// Stand-in for the Portos notifications' base message: a pushed event with its payload.
namespace CyroRex.Portos.Notifications
{
    public abstract class Notification<TPayload>
    {
        protected Notification(TPayload payload)
        {
            Payload = payload;
        }

        public TPayload Payload { get; }
    }
}
