/*
 * Decides whether a ticket falls under an option. The base option matches tickets whose location
 * zone equals ZoneName. The uncategorized option matches tickets with no location, and the all
 * option matches everything. Both of these pass a null zone name and supply only a title.
 */
using CyroRex.mPOS.Core.Models;
using System;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Tickets.Models
{
    public class TicketGroupFilterOption
    {
        public TicketGroupFilterOption(String zoneName, String title)
        {
            ZoneName = zoneName;
            Title = title;
        }

        public String ZoneName { get; }

        public String Title { get; }

        public virtual Boolean Passes(Ticket ticket)
        {
            if (ticket != null)
            {
                if (ticket.Location != null)
                {
                    // Value is read only after the null check. A null ZoneName here matches
                    // located tickets whose zone name is also null.
                    return ticket.Location.Value.ZoneName == ZoneName;
                }
            }

            // Null tickets and tickets without a location never match a zone.
            return false;
        }
    }
    
    public class UncategorizedTicketGroupFilterOption : TicketGroupFilterOption
    {
        public UncategorizedTicketGroupFilterOption() : base(default(String), "Nezaradené")
        {
        }

        public override Boolean Passes(Ticket ticket)
        {
            if (ticket != null)
            {
                return ticket.Location == null;
            }

            return false;
        }
    }

    public class AllTicketsGroupFilterOption : TicketGroupFilterOption
    {
        public AllTicketsGroupFilterOption() : base(default(String), "Všetky")
        {
        }

        public override Boolean Passes(Ticket ticket)
        {
            // Accepts even a null ticket, unlike the other two options.
            return true;
        }
    }
}
