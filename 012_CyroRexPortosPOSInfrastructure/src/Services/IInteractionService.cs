/*
 * Declares the interactive feedback the UI can show: toasts, activity and progress indicators,
 * notifications, confirmations, selections and message boxes, each returned as an awaitable task.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using System.Threading.Tasks;

    public interface IInteractionService
    {
        /// <summary>
        /// Defaults to Medium, which has the same value (4000) as FourSeconds.
        /// </summary>
        Task ToastAsync(string message, TimeDuration duration = TimeDuration.Medium);

        Task ToastAsync(string message, uint duration);

        Task<ActivityContext> ActivityAsync(string message);

        Task<ActivityContext> ActivityAsync(string message, string iconName);

        Task<ProgressActivityContext> ProgressActivityAsync(string message);

        /// <summary>
        /// With a callback, the overload hands the context to the action instead of returning it.
        /// </summary>
        Task ActivityAsync(string message, System.Action<ActivityContext> activity);

        Task ProgressActivityAsync(string message, System.Action<ProgressActivityContext> activity);

        Task<INotificationContext> NotificationAsync(INotificationContext context);

        Task<IConfirmationContext> ConfirmationAsync(IConfirmationContext context);

        Task<ISelectionContext> OpenSelectDialogAsync(ISelectionContext context);

        Task<MessageBoxResult> MessageBoxAsync(IMessageBoxContext context);
    }
}
