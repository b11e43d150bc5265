// Stand-in for Prism's DelegateCommand and DelegateCommand<T>: commands over an action, or an asynchronous handler, and an optional CanExecute delegate.
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Prism.Commands
{
    public class DelegateCommand : DelegateCommandBase
    {
        public DelegateCommand(Action executeMethod)
            : this(executeMethod, () => true)
        {
        }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
            : base(ToParameterAction(executeMethod), ToParameterPredicate(canExecuteMethod))
        {
        }

        protected DelegateCommand(Func<Task> executeMethod, Func<bool> canExecuteMethod)
            : base(ToParameterHandler(executeMethod), ToParameterPredicate(canExecuteMethod))
        {
        }

        public static DelegateCommand FromAsyncHandler(Func<Task> executeMethod) => new DelegateCommand(executeMethod, () => true);

        public static DelegateCommand FromAsyncHandler(Func<Task> executeMethod, Func<bool> canExecuteMethod) => new DelegateCommand(executeMethod, canExecuteMethod);

        public virtual Task Execute() => Execute(null);

        public virtual bool CanExecute() => CanExecute(null);

        public DelegateCommand ObservesProperty<T>(Expression<Func<T>> propertyExpression)
        {
            ObservesPropertyInternal(propertyExpression);
            return this;
        }

        private static Action<object> ToParameterAction(Action executeMethod)
        {
            if (executeMethod == null)
                throw new ArgumentNullException(nameof(executeMethod));

            return _ => executeMethod();
        }

        private static Func<object, Task> ToParameterHandler(Func<Task> executeMethod)
        {
            if (executeMethod == null)
                throw new ArgumentNullException(nameof(executeMethod));

            return _ => executeMethod();
        }

        private static Func<object, bool> ToParameterPredicate(Func<bool> canExecuteMethod)
        {
            if (canExecuteMethod == null)
                throw new ArgumentNullException(nameof(canExecuteMethod));

            return _ => canExecuteMethod();
        }
    }

    /// <summary>
    /// Prism's own constructor throws InvalidCastException when T is a value type that is not
    /// Nullable; this stub makes no such check, so with such a T a null parameter fails only later,
    /// when it is cast inside Execute or CanExecute.
    /// </summary>
    public class DelegateCommand<T> : DelegateCommandBase
    {
        public DelegateCommand(Action<T> executeMethod)
            : this(executeMethod, _ => true)
        {
        }

        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
            : base(ToParameterAction(executeMethod), ToParameterPredicate(canExecuteMethod))
        {
        }

        protected DelegateCommand(Func<T, Task> executeMethod, Func<T, bool> canExecuteMethod)
            : base(ToParameterHandler(executeMethod), ToParameterPredicate(canExecuteMethod))
        {
        }

        public static DelegateCommand<T> FromAsyncHandler(Func<T, Task> executeMethod, Func<T, bool> canExecuteMethod) => new DelegateCommand<T>(executeMethod, canExecuteMethod);

        public virtual Task Execute(T parameter) => base.Execute(parameter);

        public virtual bool CanExecute(T parameter) => base.CanExecute(parameter);

        private static Action<object> ToParameterAction(Action<T> executeMethod)
        {
            if (executeMethod == null)
                throw new ArgumentNullException(nameof(executeMethod));

            return parameter => executeMethod((T)parameter);
        }

        private static Func<object, Task> ToParameterHandler(Func<T, Task> executeMethod)
        {
            if (executeMethod == null)
                throw new ArgumentNullException(nameof(executeMethod));

            return parameter => executeMethod((T)parameter);
        }

        private static Func<object, bool> ToParameterPredicate(Func<T, bool> canExecuteMethod)
        {
            if (canExecuteMethod == null)
                throw new ArgumentNullException(nameof(canExecuteMethod));

            return parameter => canExecuteMethod((T)parameter);
        }
    }
}
