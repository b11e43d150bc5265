using System.Windows.Input;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Binding
{
    /// <summary>
    /// A task a view binds to: it can be run again or cancelled.
    /// </summary>
    public interface INotificationTask
    {
        ICommand RefreshCommand { get; }

        ICommand CancelCommand { get; }
    }

    public interface INotificationTask<TResult> : INotificationTask
    {
        TResult Result { get; }
    }
}
