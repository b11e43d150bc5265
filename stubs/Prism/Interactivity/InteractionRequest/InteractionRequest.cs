// Stand-in for Prism's interaction requests: a view model raises a notification or confirmation, and the view shows it and calls back when the user is done.
using System;
using System.Threading.Tasks;

namespace Prism.Interactivity.InteractionRequest
{
    public interface INotification
    {
        string Title { get; set; }

        object Content { get; set; }
    }

    public class Notification : INotification
    {
        public string Title { get; set; }

        public object Content { get; set; }
    }

    public class Confirmation : Notification
    {
        public bool Confirmed { get; set; }
    }

    /// <summary>
    /// The content of an interaction's window, or its view model, given the notification and a
    /// way to close the window.
    /// </summary>
    public interface IInteractionRequestAware
    {
        INotification Notification { get; set; }

        Action FinishInteraction { get; set; }
    }

    public class InteractionRequestedEventArgs : EventArgs
    {
        public InteractionRequestedEventArgs(INotification context, Action callback)
        {
            Context = context;
            Callback = callback;
        }

        public INotification Context { get; }

        /// <summary>
        /// Called when the interaction has finished.
        /// </summary>
        public Action Callback { get; }
    }

    public interface IInteractionRequest
    {
        event EventHandler<InteractionRequestedEventArgs> Raised;
    }

    public class InteractionRequest<T> : IInteractionRequest where T : INotification
    {
        public event EventHandler<InteractionRequestedEventArgs> Raised;

        public void Raise(T context) => Raise(context, _ => { });

        public void Raise(T context, Action<T> callback)
        {
            Raised?.Invoke(this, new InteractionRequestedEventArgs(context, () => callback?.Invoke(context)));
        }
    }

    public static class InteractionRequestMixins
    {
        /// <summary>
        /// Completes with the context once the interaction has finished.
        /// </summary>
        public static Task<T> RaiseAsync<T>(this InteractionRequest<T> request, T context) where T : INotification
        {
            var completion = new TaskCompletionSource<T>();
            request.Raise(context, completion.SetResult);
            return completion.Task;
        }
    }

    /// <summary>
    /// Runs its actions when the interaction request bound as its source object is raised.
    /// </summary>
    public class InteractionRequestTrigger : System.Windows.Interactivity.EventTrigger
    {
        protected override string GetEventName() => nameof(IInteractionRequest.Raised);
    }
}
