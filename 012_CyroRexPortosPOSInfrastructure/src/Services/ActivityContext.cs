/*
 * Models an activity shown to the user, which can change its message and icon while it runs and
 * can be ended once. Message and Icon raise PropertyChanged on every set, even when the value is
 * unchanged. EndActivity passes the context to the callback given by its creator. An interlocked
 * flag lets only the first call reach that callback. ProgressActivityContext adapts a callback
 * typed for itself, and CancellableActivityContext exposes a token that the running work watches.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using System;
    using System.ComponentModel;
    using System.Threading;

    /// <summary>
    /// A running activity shown to the user. Message and Icon may change while it runs; EndActivity
    /// closes it once.
    /// </summary>
    public class ActivityContext : INotifyPropertyChanged
    {
        private readonly Action<ActivityContext> endActivity;
        private string message;
        private string icon;
        /// <summary>
        /// This is 0 until EndActivity runs and 1 afterwards; it is swapped atomically so that
        /// concurrent calls still end the activity once.
        /// </summary>
        private int ended;

        public ActivityContext(string message, string iconName, Action<ActivityContext> endActivity)
        {
            this.message = message;
            this.icon = iconName;
            this.endActivity = endActivity;
        }

        public ActivityContext(string message, Action<ActivityContext> endActivity)
            : this(message, null, endActivity)
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Message
        {
            get => message;
            set
            {
                message = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Message)));
            }
        }

        public string Icon
        {
            get => icon;
            set
            {
                icon = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Icon)));
            }
        }

        public void EndActivity()
        {
            // Exchange returns the previous value, so only the call that turns 0 into 1 invokes
            // the callback; a null callback just marks the activity ended.
            if (Interlocked.Exchange(ref ended, 1) == 0)
                endActivity?.Invoke(this);
        }
    }

    public class ProgressActivityContext : ActivityContext
    {
        /// <summary>
        /// The base class passes this same instance to the callback, so casting it back to
        /// ProgressActivityContext holds.
        /// </summary>
        public ProgressActivityContext(string message, Action<ProgressActivityContext> endActivity)
            : base(message, c => endActivity?.Invoke((ProgressActivityContext)c))
        {
        }
    }

    /// <summary>
    /// An activity the user may cancel; the work watches CancellationToken.
    /// </summary>
    public class CancellableActivityContext : ActivityContext
    {
        private readonly CancellationTokenSource cancellation = new CancellationTokenSource();

        public CancellableActivityContext(string message, Action<ActivityContext> endActivity)
            : base(message, endActivity)
        {
        }

        public CancellationToken CancellationToken => cancellation.Token;

        public void RequestCancelation()
        {
            // This only signals the token; the activity stays open until EndActivity is called.
            cancellation.Cancel();
        }
    }
}
