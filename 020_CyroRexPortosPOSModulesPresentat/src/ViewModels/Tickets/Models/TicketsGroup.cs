/*
 * Base for a named, icon-labelled group of tickets. It carries a TicketFilter for subclasses and
 * may pin a display mode. Its hook methods do nothing here and exist for subclasses to override.
 */
namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Tickets.Models
{
    using MaterialDesignThemes.Wpf;
    using CyroRex.Portos.POS.Infrastructure.Models;
    using CyroRex.Portos.POS.Infrastructure.ViewModels;
    using System;

    public abstract class TicketsGroup : ViewModelBase
    {
        /// <summary>
        /// Only name is checked. A null filter is stored as given.
        /// </summary>
        public TicketsGroup(string name, PackIconKind icon, TicketFilter filter, TicketDisplayMode? forcedDisplayMode = default)
        {
            this.Icon = icon;
            this.Name = name ?? throw new ArgumentNullException(nameof(name));
            this.ForcedDisplayMode = forcedDisplayMode;
            this.Filter = filter;
        }

        public string Name { get; }

        public PackIconKind Icon { get; }

        public TicketDisplayMode? ForcedDisplayMode { get; }

        /// <summary>
        /// True only when a display mode was supplied to the constructor.
        /// </summary>
        public bool IsDisplayModeForced => this.ForcedDisplayMode.HasValue;

        protected TicketFilter Filter { get; }

        public virtual void OnActivated(TicketDisplayMode currentDisplayMode)
        {
        }

        public virtual void OnTicketsUpdated()
        {
        }

        /// <summary>
        /// Passed by ref, so an override can swap in a different view model for the one handed in.
        /// </summary>
        public virtual void OnTicketCreating(ref ITicketViewModel ticket)
        {
        }

        public virtual void OnDisplayModeChanged(TicketDisplayMode selectedDisplayMode)
        {
        }
    }
}
