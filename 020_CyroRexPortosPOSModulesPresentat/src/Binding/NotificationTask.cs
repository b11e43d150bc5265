using System;
using System.Threading;
using System.Threading.Tasks;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Binding
{
    public class NotificationTask : NotificationTaskBase<Task>
    {
        public NotificationTask(Func<CancellationToken,Task> taskFactory)
            : base(taskFactory)
        {
        }
    }

    public class NotificationTask<TResult> : NotificationTaskBase<Task<TResult>>, INotificationTask<TResult>
    {
        public event EventHandler<TResult> ValueLoaded;

        public NotificationTask(Func<CancellationToken, Task<TResult>> taskFactory)
            : base(taskFactory)
        {
        }

        /// <summary>
        /// Clears a stale Result binding as soon as a reload starts, since the new task has not run
        /// to completion yet.
        /// </summary>
        protected override void OnBeforeValueLoaded()
        {
            base.OnBeforeValueLoaded();
            RaisePropertyChanged(nameof(Result));
        }

        protected override void OnAfterValueLoaded()
        {
            base.OnAfterValueLoaded();
            RaisePropertyChanged(nameof(Result));
            // ValueLoaded fires only on success, so GetResultOrThrow cannot throw here.
            if (IsCompletedSucessfully)
            {
                var result = GetResultOrThrow();
                ValueLoaded?.Invoke(this, result);
            }
        }

        #region Public Properties

        /// <summary>
        /// Gets the result value of this NotificationTask{TResult}.
        /// </summary>
        public TResult Result
        {
            get
            {
                var task = InternalTask;
                // Returns default for a missing, running, faulted or canceled task, so bindings
                // never throw or block; e.g. an int result reads 0.
                return task != null && task.Status == TaskStatus.RanToCompletion ? task.Result : default(TResult);
            }
        }

        /// <summary>
        /// Gets the result value by obtaining the result the underlying task, throwing if the task is not completed.
        /// </summary>
        /// <remarks>
        /// To avoid throwing if the task is not completed, use the <see cref="Result"/> property. Its value will be the default value of the result type if the task
        /// wasn't created or completed on a faulted or canceled state.
        /// </remarks>
        /// <exception cref="InvalidOperationException">Data cannot be accessed. Task did not ran to completion.</exception>
        public TResult GetResultOrThrow()
        {
            var task = InternalTask;
            if (task == null || task.Status != TaskStatus.RanToCompletion)
                throw new System.InvalidOperationException("Data cannot be accessed. Task did not ran to completion.");

            return task.Result;
        }

        #endregion
    }
}
