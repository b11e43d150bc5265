/*
 * Describes a notification with title, content, level, a single OK text, and a callback that
 * receives the context itself.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using System;

    public interface INotificationContext
    {
        string Title { get; set; }

        string Content { get; set; }

        NotificationLevel Level { get; set; }

        Action<INotificationContext> Callback { get; set; }

        string OkActionText { get; set; }
    }
}
