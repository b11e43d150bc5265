namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Models.Menus.Sale
{
    /// <summary>
    /// The sale screen; its name groups the sale screen's input bindings.
    /// </summary>
    internal static class Sale
    {
    }
}
