/*
 * Describes a message box: title, message, button set, level, text for each possible button, and a
 * callback that receives the chosen MessageBoxResult.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using System;

    public interface IMessageBoxContext
    {
        string Title { get; set; }

        string Message { get; set; }

        MessageBoxButton Button { get; set; }

        NotificationLevel Level { get; set; }

        Action<MessageBoxResult> Callback { get; set; }

        string OkActionText { get; set; }

        string YesActionText { get; set; }

        string NoActionText { get; set; }

        string CancelActionText { get; set; }
    }
}
