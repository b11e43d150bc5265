/*
 * Data for a confirmation prompt: title, content, level, button texts, the user's answer in
 * Confirmed, and a callback that takes a confirmation context.
 */
using Prism.Interactivity.InteractionRequest;
using System;

namespace CyroRex.Portos.POS.Infrastructure.Services
{
    public interface IConfirmationContext
    {
        string Title { get; set; }
        bool Confirmed { get; set; }
        string Content { get; set; }
        NotificationLevel Level { get; set; }
        Action<IConfirmationContext> Callback { get; set; }
        string OkActionText { get; set; }
        string CancelActionText { get; set; }
    }
}
