/*
 * Holds optional ticket criteria, each raising a change notification when set, and tests a ticket
 * against them. Filter first rejects null and closed tickets. It then applies each criterion only
 * when it is set, meaning a non-empty string or a non-null value. A ticket passes only if every
 * set criterion matches, so with nothing set, every open ticket passes.
 */
namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Tickets.Models
{
    using CyroRex.Common.Extensions;
    using CyroRex.Data.DomainModel;
    using CyroRex.mPOS.Core.Models;

    public class TicketFilter : NotificationObject
    {
        private string search;
        private string employeeUserName;
        private bool? hasLocation;
        private string locationZoneName;
        private string locationTableName;
        private PurchaseType? purchaseType;

        public TicketFilter()
        {
        }

        public string Search
        {
            get => this.search;
            set => this.SetValue(ref this.search, value, nameof(this.Search));
        }

        public string EmployeeUserName
        {
            get => this.employeeUserName;
            set => this.SetValue(ref this.employeeUserName, value, nameof(this.EmployeeUserName));
        }

        public bool? HasLocation
        {
            get => this.hasLocation;
            set => this.SetValue(ref this.hasLocation, value, nameof(this.HasLocation));
        }

        public string LocationZoneName
        {
            get => this.locationZoneName;
            set => this.SetValue(ref this.locationZoneName, value, nameof(this.LocationZoneName));
        }

        public string LocationTableName
        {
            get => this.locationTableName;
            set => this.SetValue(ref this.locationTableName, value, nameof(this.LocationTableName));
        }

        public PurchaseType? PurchaseType
        {
            get => this.purchaseType;
            set => this.SetValue(ref this.purchaseType, value, nameof(this.PurchaseType));
        }

        public bool Filter(Ticket ticket)
        {
            if (ticket == default || ticket.IsClosed)
            {
                return false;
            }

            var search = this.Search;
            if (search.IsNotNullNorEmpty())
            {
                // Case-insensitive substring match under the current culture, so search "tab"
                // accepts the name "Table 4". When Name is null, the lifted comparison null < 0 is
                // false, so a nameless ticket is not rejected by the search.
                if (ticket.Name?.IndexOf(search, System.StringComparison.CurrentCultureIgnoreCase) < 0)
                {
                    return false;
                }
            }

            var employeeUserName = this.EmployeeUserName;
            if (employeeUserName.IsNotNullNorEmpty())
            {
                // Exact, case-sensitive comparison of user names.
                if (ticket.Employee.UserName != employeeUserName)
                {
                    return false;
                }
            }

            var hasLocation = this.HasLocation;
            if (hasLocation.HasValue)
            {
                // True keeps only tickets that have a location. False keeps only tickets without
                // one.
                if (ticket.Location.HasValue != hasLocation.Value)
                {
                    return false;
                }
            }

            var locationZoneName = this.LocationZoneName;
            if (locationZoneName.IsNotNullNorEmpty())
            {
                // A ticket without a location yields a null zone name here, so it fails whenever a
                // zone name is requested.
                if (ticket.Location?.ZoneName != locationZoneName)
                {
                    return false;
                }
            }

            var locationTableName = this.LocationTableName;
            if (locationTableName.IsNotNullNorEmpty())
            {
                // As with the zone, a ticket without a location fails whenever a table name is
                // requested.
                if (ticket.Location?.TableName != locationTableName)
                {
                    return false;
                }
            }

            var purchaseType = this.PurchaseType;
            if (purchaseType.HasValue)
            {
                // Kept only when the purchase type matches exactly.
                if (ticket.PurchaseType != purchaseType.Value)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
