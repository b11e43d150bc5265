/*
 * Describes a message box with title, message, button set, severity, label texts for each button,
 * and a callback that receives the MessageBoxResult. Level starts as Undefined.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using System;

    public class MessageBoxContext : IMessageBoxContext
    {
        public string Title { get; set; }

        public string Message { get; set; }

        public MessageBoxButton Button { get; set; }

        public NotificationLevel Level { get; set; } = NotificationLevel.Undefined;

        public Action<MessageBoxResult> Callback { get; set; }

        public string OkActionText { get; set; }

        public string YesActionText { get; set; }

        public string NoActionText { get; set; }

        public string CancelActionText { get; set; }
    }
}
