/*
 * Describes a confirmation dialog with settable title, content, severity, button labels, a
 * Confirmed flag and a callback that takes the context.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using System;

    public class ConfirmationContext : IConfirmationContext
    {
        public string Title { get; set; }

        public bool Confirmed { get; set; }

        public string Content { get; set; }

        public NotificationLevel Level { get; set; } = NotificationLevel.Undefined;

        public Action<IConfirmationContext> Callback { get; set; }

        public string OkActionText { get; set; }

        public string CancelActionText { get; set; }

        /// <summary>
        /// Builds an error-level confirmation whose title and button texts stay null unless they
        /// are set afterwards.
        /// </summary>
        public static ConfirmationContext CreateError(string content, Action<IConfirmationContext> callback)
        {
            return new ConfirmationContext { Content = content, Callback = callback, Level = NotificationLevel.Error };
        }
    }
}
