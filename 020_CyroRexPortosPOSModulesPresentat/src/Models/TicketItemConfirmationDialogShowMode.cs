namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Models
{
    /// <summary>
    /// When the item dialog opens for a PLU picked without a quantity (setting
    /// TouchUI:TicketItemDialogShowMode).
    /// </summary>
    public enum TicketItemConfirmationDialogShowMode
    {
        Always,
        Never,
        OnSplittablePlus
    }
}
