/*
 * Selects which boolean value shows the element and whether the other value gives Collapsed or
 * Hidden.
 */
namespace CyroRex.Portos.POS.Common.Converters
{
    public enum BooleanVisibility
    {
        VisibleOnTrueCollapsedOnFalse,
        VisibleOnTrueHiddenOnFalse,
        VisibleOnFalseCollapsedOnTrue,
        VisibleOnFalseHiddenOnTrue
    }
}
