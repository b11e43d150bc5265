namespace CyroRex.Portos.POS.Infrastructure.ViewModels
{
    using System;
    using System.Threading.Tasks;
    using Prism.Commands;

    /// <summary>
    /// A command whose handler runs asynchronously; Execute returns the handler's task.
    /// </summary>
    public class AsyncDelegateCommand : DelegateCommand
    {
        protected AsyncDelegateCommand(Func<Task> executeMethod, Func<bool> canExecuteMethod)
            : base(executeMethod, canExecuteMethod)
        {
        }

        public static new AsyncDelegateCommand FromAsyncHandler(Func<Task> executeMethod, Func<bool> canExecuteMethod)
            => new AsyncDelegateCommand(executeMethod, canExecuteMethod);
    }

    /// <summary>
    /// An asynchronous command that takes one request at a time: while its handler runs it cannot
    /// execute, and a second request is ignored.
    /// </summary>
    public class SingleAsyncRequestDelegateCommand : AsyncDelegateCommand
    {
        private bool isExecuting;

        protected SingleAsyncRequestDelegateCommand(Func<Task> executeMethod, Func<bool> canExecuteMethod)
            : base(executeMethod, canExecuteMethod)
        {
        }

        public static new SingleAsyncRequestDelegateCommand FromAsyncHandler(Func<Task> executeMethod, Func<bool> canExecuteMethod)
            => new SingleAsyncRequestDelegateCommand(executeMethod, canExecuteMethod);

        protected override async Task Execute(object parameter)
        {
            if (isExecuting)
            {
                return;
            }

            isExecuting = true;
            RaiseCanExecuteChanged();
            try
            {
                await base.Execute(parameter).ConfigureAwait(true);
            }
            finally
            {
                isExecuting = false;
                RaiseCanExecuteChanged();
            }
        }

        protected override bool CanExecute(object parameter) => !isExecuting && base.CanExecute(parameter);
    }
}
