// Stand-in for Prism's DelegateCommandBase: an ICommand over delegates, synchronous or asynchronous, that can be told to requery CanExecute, also when an observed property changes.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Prism.Commands
{
    public abstract class DelegateCommandBase : ICommand
    {
        private readonly Func<object, Task> executeMethod;
        private readonly Func<object, bool> canExecuteMethod;

        /// <summary>
        /// Commands are made on the UI thread; CanExecuteChanged is raised there, since WPF
        /// requeries only on it.
        /// </summary>
        private readonly SynchronizationContext synchronizationContext = SynchronizationContext.Current;

        protected DelegateCommandBase(Action<object> executeMethod, Func<object, bool> canExecuteMethod)
            : this(ToAsync(executeMethod), canExecuteMethod)
        {
        }

        protected DelegateCommandBase(Func<object, Task> executeMethod, Func<object, bool> canExecuteMethod)
        {
            this.executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            this.canExecuteMethod = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
        }

        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged()
        {
            OnCanExecuteChanged();
        }

        protected virtual void OnCanExecuteChanged()
        {
            var handler = CanExecuteChanged;
            if (handler == null)
                return;

            if (synchronizationContext != null && synchronizationContext != SynchronizationContext.Current)
                synchronizationContext.Post(_ => handler(this, EventArgs.Empty), null);
            else
                handler(this, EventArgs.Empty);
        }

        protected virtual Task Execute(object parameter)
        {
            return executeMethod(parameter);
        }

        protected virtual bool CanExecute(object parameter)
        {
            return canExecuteMethod(parameter);
        }

        /// <summary>
        /// Raises CanExecuteChanged whenever the property named by the expression, a property of
        /// an object that notifies its changes, changes.
        /// </summary>
        protected void ObservesPropertyInternal<T>(Expression<Func<T>> propertyExpression)
        {
            // Unlike Prism, which throws ArgumentException when the same property is observed
            // twice and follows every link of a nested property path, this stub accepts repeats,
            // each of which raises CanExecuteChanged again, and listens only to the owner the
            // expression yields at this call, not to an owner that later replaces it.
            if (!(propertyExpression.Body is MemberExpression member) || member.Expression == null)
                throw new ArgumentException("The expression must name a property of an object.", nameof(propertyExpression));

            var owner = Expression.Lambda<Func<object>>(Expression.Convert(member.Expression, typeof(object))).Compile()();
            if (!(owner is INotifyPropertyChanged notifier))
                throw new ArgumentException("The property's owner does not notify its changes.", nameof(propertyExpression));

            var propertyName = member.Member.Name;
            notifier.PropertyChanged += (sender, e) =>
            {
                if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == propertyName)
                    RaiseCanExecuteChanged();
            };
        }

        bool ICommand.CanExecute(object parameter) => CanExecute(parameter);

        async void ICommand.Execute(object parameter) => await Execute(parameter);

        private static Func<object, Task> ToAsync(Action<object> executeMethod)
        {
            if (executeMethod == null)
                throw new ArgumentNullException(nameof(executeMethod));

            return parameter =>
            {
                executeMethod(parameter);
                return Task.CompletedTask;
            };
        }
    }
}
