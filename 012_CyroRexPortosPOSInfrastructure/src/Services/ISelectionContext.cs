/*
 * Describes a selection dialog: the options, the selected one, whether the choice was confirmed,
 * the button texts, the level, and a callback that receives the context.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using System;
    using System.Collections.Generic;

    public interface ISelectionContext
    {
        string Title { get; set; }

        IList<ISelectionOption> Options { get; set; }

        ISelectionOption SelectedOption { get; set; }

        Action<ISelectionContext> Callback { get; set; }

        bool Confirmed { get; set; }

        NotificationLevel Level { get; set; }

        string OkActionText { get; set; }

        string CancelActionText { get; set; }
    }
}
