namespace CyroRex.Portos.POS.Infrastructure.ViewModels
{
    using System;
    using System.Threading.Tasks;

    public sealed class TaskStatusChangedEventArgs : EventArgs
    {
        public TaskStatusChangedEventArgs(TaskStatus oldStatus, TaskStatus newStatus)
        {
            OldStatus = oldStatus;
            NewStatus = newStatus;
        }

        public TaskStatus OldStatus { get; }

        public TaskStatus NewStatus { get; }
    }

    /// <summary>
    /// The state of the task last given to it, for a view to bind to: running, completed, failed
    /// with ErrorMessage. The task's own exception is left to whoever started it.
    /// </summary>
    public class NotificationTask : ViewModelBase
    {
        private Task task;
        private TaskStatus status = TaskStatus.Created;

        public event EventHandler<TaskStatusChangedEventArgs> StatusChanged;

        public Task Task
        {
            get => task;
            set
            {
                if (!SetValue(ref task, value))
                {
                    return;
                }

                UpdateStatus();
                if (value != null && !value.IsCompleted)
                {
                    // Only the task still set here updates the state when it ends.
                    value.ContinueWith(t => { if (t == task) UpdateStatus(); }, TaskScheduler.Default);
                }
            }
        }

        public TaskStatus Status => status;

        public bool IsRunning => task != null && !task.IsCompleted;

        public bool IsNotRunning => !IsRunning;

        public bool IsCompletedSucessfully => status == TaskStatus.RanToCompletion;

        public bool IsFaulted => status == TaskStatus.Faulted;

        public Exception Exception => task?.Exception?.InnerException;

        private void UpdateStatus()
        {
            var oldStatus = status;
            status = task?.Status ?? TaskStatus.Created;
            RaiseAllPropertiesChanged();
            if (oldStatus != status)
            {
                StatusChanged?.Invoke(this, new TaskStatusChangedEventArgs(oldStatus, status));
            }
        }
    }
}
