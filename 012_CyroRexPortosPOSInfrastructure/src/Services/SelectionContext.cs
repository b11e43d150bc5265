/*
 * Describes a choice dialog with the options to pick from, the chosen option, a Confirmed flag,
 * button labels and a callback that takes the context.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using System;
    using System.Collections.Generic;

    public class SelectionContext : ISelectionContext
    {
        public string Title { get; set; }

        /// <summary>
        /// Starts as an empty list, so options can be added without creating the list first.
        /// </summary>
        public IList<ISelectionOption> Options { get; set; } = new List<ISelectionOption>();

        public ISelectionOption SelectedOption { get; set; }

        public Action<ISelectionContext> Callback { get; set; }

        public bool Confirmed { get; set; }

        public NotificationLevel Level { get; set; } = NotificationLevel.Undefined;

        public string OkActionText { get; set; }

        public string CancelActionText { get; set; }
    }
}
