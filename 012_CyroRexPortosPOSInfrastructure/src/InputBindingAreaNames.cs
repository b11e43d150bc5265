/*
 * Name constants for input binding areas, used as keys when looking areas up.
 */
namespace CyroRex.Portos.POS.Infrastructure
{
    public static class InputBindingAreaNames
    {
        public const string SaleInputBindingArea = "SaleInputBindingArea";
    }
}
