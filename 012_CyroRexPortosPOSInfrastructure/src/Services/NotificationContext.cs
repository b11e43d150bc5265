/*
 * Describes a one-button notification with title, content, severity, OK label and a callback that
 * takes the context.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using System;

    public class NotificationContext : INotificationContext
    {
        public string Title { get; set; }

        public string Content { get; set; }

        public NotificationLevel Level { get; set; } = NotificationLevel.Undefined;

        public Action<INotificationContext> Callback { get; set; }

        public string OkActionText { get; set; }

        public static NotificationContext CreateError(string title, string content, Action<INotificationContext> callback = null)
        {
            return new NotificationContext { Title = title, Content = content, Level = NotificationLevel.Error, Callback = callback };
        }

        /// <summary>
        /// Uses only the exception's top-level Message, so inner exception text is lost; a null
        /// exception gives null content.
        /// </summary>
        public static NotificationContext CreateError(string title, Exception exception)
        {
            return CreateError(title, exception?.Message);
        }
    }
}
