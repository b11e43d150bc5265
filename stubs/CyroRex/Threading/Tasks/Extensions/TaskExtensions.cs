// Stand-in for the maker's CyroRex.Threading.Tasks.Extensions continuations. Each callback runs in the
// caller's synchronization context (as after an await) unless a scheduler is given.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CyroRex.Threading.Tasks.Extensions
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Runs the action when the task succeeds. The returned task ends like the task, or faults
        /// with the exception of the action.
        /// </summary>
        public static async Task OnSuccess(this Task task, Action action)
        {
            await task;
            action();
        }

        public static async Task OnSuccess(this Task task, Action<Task> action)
        {
            await task;
            action(task);
        }

        /// <summary>
        /// The returned task also waits for the task the continuation starts.
        /// </summary>
        public static async Task OnSuccess(this Task task, Func<Task, Task> continuation)
        {
            await task;
            await continuation(task);
        }

        public static async Task OnSuccess<T>(this Task<T> task, Action<T> action)
        {
            action(await task);
        }

        public static async Task OnSuccess<T>(this Task<T> task, Action<T> action, TaskScheduler scheduler)
        {
            var result = await task.ConfigureAwait(false);
            await Task.Factory.StartNew(() => action(result), CancellationToken.None, TaskCreationOptions.None, scheduler);
        }

        /// <summary>
        /// Calls the handler when the task faults. A success or a cancellation passes through; an
        /// error the handler returns true for ends the returned task as cancelled (neither success
        /// nor error for the next continuation), any other error faults it.
        /// </summary>
        public static async Task OnError(this Task task, Func<Exception, bool> handler)
        {
            try
            {
                await task;
            }
            catch (Exception ex) when (!task.IsCanceled)
            {
                if (!handler(ex))
                    throw;

                throw new OperationCanceledException();
            }
        }

        public static async Task<T> OnError<T>(this Task<T> task, Func<Exception, bool> handler)
        {
            await OnError((Task)task, handler);
            return task.Result;
        }

        /// <summary>
        /// Runs the action whatever the end of the task; the returned task ends when the action did.
        /// </summary>
        public static async Task OnCompleted(this Task task, Action action)
        {
            await Task.WhenAny(task);
            action();
        }

        public static async Task OnCompleted(this Task task, Action<Task> action)
        {
            await Task.WhenAny(task);
            action(task);
        }

        public static async Task OnCancelled(this Task task, Action action)
        {
            await Task.WhenAny(task);
            if (task.IsCanceled)
                action();
        }

        public static async Task OnCancelled(this Task task, Action<Task> action)
        {
            await Task.WhenAny(task);
            if (task.IsCanceled)
                action(task);
        }
    }
}
