/*
 * Holds TouchUI settings as the configuration binder fills them: public nullable properties record
 * what was configured, and explicit ITouchUIModuleSettings members turn a missing value into a
 * default. Callers using the interface see non-null values, while the binder and any code holding
 * the class type see the raw nullables.
 */
using CyroRex.Common.Extensions;
using CyroRex.mPOS.Core.Models;

namespace CyroRex.Portos.POS.Infrastructure.Configuration.Models
{
    internal sealed class TouchUIModuleSettingsDto : ITouchUIModuleSettings
    {
        public bool? Active { get; set; }

        public string PluTileSize { get; set; }

        public string TicketItemDialogShowMode { get; set; }

        public bool? ShowDeliveryColumn { get; set; }

        public bool? ShowPurchaseTypeColumn { get; set; }

        public string AutomaticTicketNameFormat { get; set; }

        public PurchaseType? AutomaticTicketPurchaseType { get; set; }

        public PurchaseType? DefaultPurchaseType { get; set; }

        /// <summary>
        /// Defaults to true when unset, unlike most of the flags here.
        /// </summary>
        bool ITouchUIModuleSettings.ShowTicketPurchaseTypePickerInCreateTicketDialog => ShowTicketPurchaseTypePickerInCreateTicketDialog ?? true;

        public bool? ShowTicketPurchaseTypePickerInCreateTicketDialog { get; set; }

        public bool? ShowTakeAwayTicketsGroup { get; set; }

        public bool? ShowDeliveryTicketsGroup { get; set; }

        public bool? ShowUncategorizedTicketsGroup { get; set; }

        bool ITouchUIModuleSettings.Active => (Active ?? false);

        bool ITouchUIModuleSettings.ShowDeliveryColumn => (ShowDeliveryColumn ?? false);

        bool ITouchUIModuleSettings.ShowPurchaseTypeColumn => (ShowPurchaseTypeColumn ?? false);

        /// <summary>
        /// A value that AsNullIfWhiteSpace turns into null also falls back to the default, so a
        /// blank PluTileSize yields "medium".
        /// </summary>
        string ITouchUIModuleSettings.PluTileSize => PluTileSize?.AsNullIfWhiteSpace() ?? "medium";

        string ITouchUIModuleSettings.TicketItemDialogShowMode => TicketItemDialogShowMode?.AsNullIfWhiteSpace() ?? "Always";

        /// <summary>
        /// The default is a composite format string whose {0} placeholder takes a date and time.
        /// </summary>
        string ITouchUIModuleSettings.AutomaticTicketNameFormat => AutomaticTicketNameFormat?.AsNullIfWhiteSpace() ?? "Automatický účet {0:dd.MM. HH:mm:ss}";

        bool ITouchUIModuleSettings.ShowTakeAwayTicketsGroup => (ShowTakeAwayTicketsGroup ?? false);

        bool ITouchUIModuleSettings.ShowDeliveryTicketsGroup => (ShowDeliveryTicketsGroup ?? false);

        /// <summary>
        /// The uncategorized group is shown unless configured off, while the take-away and delivery
        /// groups stay hidden unless configured on.
        /// </summary>
        bool ITouchUIModuleSettings.ShowUncategorizedTicketsGroup => ShowUncategorizedTicketsGroup ?? true;

        /// <summary>
        /// Both purchase-type settings default to PurchaseType.Default.
        /// </summary>
        PurchaseType ITouchUIModuleSettings.AutomaticTicketPurchaseType => AutomaticTicketPurchaseType ?? PurchaseType.Default;

        PurchaseType ITouchUIModuleSettings.DefaultPurchaseType => DefaultPurchaseType ?? PurchaseType.Default;
    }
}
