/*
 * Read-only settings of the touch UI module. Active decides touch-only visibility, while tile
 * size, dialog mode and the ticket name format are kept as strings, next to purchase-type defaults
 * and flags for columns and ticket groups.
 */
using CyroRex.mPOS.Core.Models;

namespace CyroRex.Portos.POS.Infrastructure.Configuration.Models
{
    public interface ITouchUIModuleSettings
    {
        bool Active { get; }
        string PluTileSize { get; }
        string TicketItemDialogShowMode { get; }
        bool ShowDeliveryColumn { get; }
        bool ShowPurchaseTypeColumn { get; }
        string AutomaticTicketNameFormat { get; }
        PurchaseType AutomaticTicketPurchaseType { get; }
        PurchaseType DefaultPurchaseType { get; }
        bool ShowTicketPurchaseTypePickerInCreateTicketDialog { get; }
        bool ShowTakeAwayTicketsGroup { get; }
        bool ShowDeliveryTicketsGroup { get; }
        bool ShowUncategorizedTicketsGroup { get; }
    }
}
