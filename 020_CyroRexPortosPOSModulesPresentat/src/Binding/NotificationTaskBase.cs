using CyroRex.Portos.POS.Infrastructure.ViewModels;
using CyroRex.Threading.Tasks.Extensions;
using Nito.AsyncEx;
using Prism.Commands;
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Binding
{
    public abstract class NotificationTaskBase<TTask> : ViewModelBase, INotificationTask
        where TTask : Task
    {
        /// <summary>
        /// Replaced on every load; the state properties below always describe the most recent task
        /// only.
        /// </summary>
        private TTask task;
        private CancellationTokenSource cts;
        private readonly Func<CancellationToken, TTask> taskFactory;
        /// <summary>
        /// Serialises loads so a second refresh waits for the running one to finish instead of
        /// overlapping it.
        /// </summary>
        private readonly AsyncLock taskLock;

        public event EventHandler<Exception> Faulted;

        public NotificationTaskBase(Func<CancellationToken, TTask> taskFactory)
        {
            this.taskFactory = taskFactory ?? throw new ArgumentNullException(nameof(taskFactory));
            taskLock = new AsyncLock();
            RefreshCommand = new DelegateCommand(SafeLoadValueAsync, CanLoadValue).ObservesProperty(() => IsRunning);
            CancelCommand = new DelegateCommand(Cancel, CanCancel).ObservesProperty(() => IsRunning).ObservesProperty(() => IsCancellationRequested);
        }

        /// <summary>
        /// Chains change notifications so one InternalTask change cascades to Status, then every
        /// derived flag and its negation.
        /// </summary>
        protected override void OnPropertyChanged(object sender, string propertyName)
        {
            base.OnPropertyChanged(sender, propertyName);

            switch (propertyName)
            {
                case nameof(InternalTask):
                    RaisePropertyChanged(nameof(Exception));
                    RaisePropertyChanged(nameof(Status));
                    break;
                case nameof(Exception):
                    RaisePropertyChanged(nameof(HasException));
                    break;
                case nameof(Status):
                    RaisePropertyChanged(nameof(IsCreated));
                    RaisePropertyChanged(nameof(IsRunning));
                    RaisePropertyChanged(nameof(IsCanceled));
                    RaisePropertyChanged(nameof(IsFaulted));
                    RaisePropertyChanged(nameof(IsCompleted));
                    RaisePropertyChanged(nameof(IsCompletedSucessfully));
                    break;
                case nameof(IsRunning):
                    RaisePropertyChanged(nameof(IsNotRunning));
                    break;
                case nameof(IsCanceled):
                    RaisePropertyChanged(nameof(IsFaultedOrCanceled));
                    RaisePropertyChanged(nameof(IsNotCanceled));
                    break;
                case nameof(IsFaulted):
                    RaisePropertyChanged(nameof(IsFaultedOrCanceled));
                    RaisePropertyChanged(nameof(IsNotFaulted));
                    break;
                case nameof(IsCompleted):
                    RaisePropertyChanged(nameof(IsNotCompleted));
                    break;
                case nameof(IsCompletedSucessfully):
                    RaisePropertyChanged(nameof(IsNotCompletedSucessfully));
                    break;
            }
        }

        #region Commands

        public DelegateCommand RefreshCommand { get; }

        public DelegateCommand CancelCommand { get; }

        ICommand INotificationTask.RefreshCommand => RefreshCommand;

        ICommand INotificationTask.CancelCommand => CancelCommand;

        #endregion

        #region Task State Properties

        /// <summary>
        /// Gets the task itself.
        /// </summary>
        public TTask InternalTask
        {
            get => task;
            private set => SetValue(ref task, value);
        }

        /// <summary>
        /// Gets the status of the task.
        /// </summary>
        public TaskStatus Status => InternalTask?.Status ?? TaskStatus.Created;

        /// <summary>
        /// Gets whether the created task has not yet been started.
        /// </summary>
        public bool IsCreated => Status == TaskStatus.Created;

        /// <summary>
        /// Gets whether the task is currently running.
        /// </summary>
        public bool IsRunning
        {
            // Any started but unfinished state counts as running, including WaitingForActivation,
            // which async methods report until they complete.
            get
            {
                var status = Status;
                return status == TaskStatus.Running || status == TaskStatus.WaitingForActivation ||
                       status == TaskStatus.WaitingForChildrenToComplete || status == TaskStatus.WaitingToRun;
            }
        }

        /// <summary>
        /// Gets whether the task is <b>not</b> currently running.
        /// </summary>
        public bool IsNotRunning => !IsRunning;

        /// <summary>
        /// Gets whether the task has completed, which means that it has ran to completion, was canceled
        /// or raised an exception during its execution.
        /// </summary>
        public bool IsCompleted => Status == TaskStatus.RanToCompletion || Status == TaskStatus.Faulted || Status == TaskStatus.Canceled;

        /// <summary>
        /// Gets whether the task has not yet completed.
        /// </summary>
        public bool IsNotCompleted => !IsCompleted;

        /// <summary>
        /// Gets whether the task was canceled.
        /// </summary>
        /// <seealso cref="IsCancellationRequested"/>
        public bool IsCanceled => Status == TaskStatus.Canceled;

        /// <summary>
        /// Gets whether the task was not canceled.
        /// </summary>
        /// <seealso cref="IsCancellationRequested"/>
        public bool IsNotCanceled => !IsCanceled;

        /// <summary>
        /// Gets whether the task raised an exception during execution.
        /// </summary>
        public bool IsFaulted => Status == TaskStatus.Faulted;

        /// <summary>
        /// Gets whether the task did not raise an exception during execution.
        /// </summary>
        public bool IsNotFaulted => !IsFaulted;

        /// <summary>
        /// Gets whether the task was faulted or canceled.
        /// </summary>
        public bool IsFaultedOrCanceled => IsFaulted || IsCanceled;

        /// <summary>
        /// Gets whether the task ran to completion.
        /// </summary>
        public bool IsCompletedSucessfully => Status == TaskStatus.RanToCompletion;

        /// <summary>
        /// Gets whether the task did not run to completion.
        /// </summary>
        public bool IsNotCompletedSucessfully => !IsCompletedSucessfully;

        #endregion

        #region Task Result Properties

        /// <summary>
        /// Gets the exception raised during the execution of the task by unwrapping the <see cref="AggregateException"/>.
        /// </summary>
        public Exception Exception => InternalTask?.Exception?.InnerException;

        public bool HasException => Exception != null;

        /// <summary>
        /// False when no load is in progress, because the source is disposed and cleared once the
        /// task completes.
        /// </summary>
        public bool IsCancellationRequested => cts?.IsCancellationRequested ?? false;

        #endregion

        #region Methods

        public Task RefreshAsync(bool runOnCompleted = true)
        {
            return LoadValueAsync(runOnCompleted);
        }

        public void Cancel()
        {
            cts?.Cancel();
            RaisePropertyChanged(nameof(IsCancellationRequested));
        }

        private bool CanCancel()
        {
            return IsRunning && !IsCancellationRequested;
        }

        /// <summary>
        /// Async void for the command; the task's fault is already surfaced through Faulted and the
        /// state properties, so the rethrow is swallowed here.
        /// </summary>
        private async void SafeLoadValueAsync()
        {
            try
            {
                await LoadValueAsync().ConfigureAwait(false);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        private async Task LoadValueAsync(bool runOnCompleted = true)
        {
            using (await taskLock.LockAsync())
            {
                // With runOnCompleted false, a task that already ran to completion is kept;
                // faulted or canceled tasks are always reloaded.
                if (Status == TaskStatus.RanToCompletion && !runOnCompleted)
                    return;
                
                // A new source per load; only the newest one can be cancelled by Cancel.
                cts = new CancellationTokenSource();
                OnBeforeValueLoaded();
                InternalTask = taskFactory.Invoke(cts.Token);
                
                // The completion callback runs while the lock is still held, so the next load
                // cannot begin before cleanup and notifications finish.
                await InternalTask.OnCompleted((t) =>
                {
                    // Cleared before notifying, so IsCancellationRequested reads false and
                    // CancelCommand turns disabled once the task ends.
                    cts?.Dispose();
                    cts = null;
                    RaisePropertyChanged(nameof(Status));
                    RaisePropertyChanged(nameof(Exception));
                    RaisePropertyChanged(nameof(IsCancellationRequested));
                    if (t.IsFaulted && t.Exception != null)
                    {
                        Faulted?.Invoke(this, t.Exception);
                    }

                    OnAfterValueLoaded();
                }).ConfigureAwait(false);
            }
        }

        protected virtual void OnAfterValueLoaded() { }

        protected virtual void OnBeforeValueLoaded() { }

        private bool CanLoadValue()
        {
            return !IsRunning;
        }

        #endregion
    }
}
