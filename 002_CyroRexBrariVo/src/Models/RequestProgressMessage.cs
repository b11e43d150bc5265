using System;
using System.Threading;
using System.Threading.Tasks;
using CyroRex.BrariVo.Commands;

namespace CyroRex.BrariVo.Models
{
    public abstract class RequestProgressMessage : ProgressMessage
    {
        private readonly TaskCompletionSource<ICommand> tcs;

        private readonly CancellationTokenSource cts;

        public abstract void Cancel();

        /// <summary>
        /// The derived TimeoutInSeconds override is called from this constructor, before the
        /// derived constructor body runs.
        /// </summary>
        internal RequestProgressMessage(ResponsePacket response, TimeSpan defaultResponseTimeout)
            : base(response)
        {
            tcs = new TaskCompletionSource<ICommand>();

            // timeout = [terminal specified timeout] OR [default timeout]
            var timeoutInSeconds = TimeoutInSeconds;
            // Zero or a negative terminal value means "not given": T=30 waits 30 seconds, T=0 uses
            // defaultResponseTimeout.
            var timeout = timeoutInSeconds > 0 ? TimeSpan.FromSeconds(timeoutInSeconds) : defaultResponseTimeout;
            cts = new CancellationTokenSource(timeout);
            // When the timer fires, the awaiting task is canceled so a request the user never
            // answers cannot block forever.
            cts.Token.Register(OnTimeoutExpired);
        }

        internal Task<ICommand> Task => tcs.Task;

        private void OnTimeoutExpired()
        {
            // TrySet is used because a response may already have been set, in which case the
            // timeout is ignored.
            tcs.TrySetCanceled(cts.Token);
        }

        private protected void SetResponse(ICommand command)
        {
            // TrySetResult ignores the answer if the task already ended, which happens once it was
            // answered or timed out.
            tcs.TrySetResult(command);
        }
    }
}
