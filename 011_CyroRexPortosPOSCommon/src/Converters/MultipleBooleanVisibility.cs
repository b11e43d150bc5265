/*
 * Mapping modes for visibility computed from several booleans. The first four mirror
 * BooleanVisibility, and each Else variant names one more Visibility beyond the true and false
 * states.
 */
namespace CyroRex.Portos.POS.Common.Converters
{
    public enum MultipleBooleanVisibility
    {
        VisibleOnTrueCollapsedOnFalse,
        VisibleOnTrueHiddenOnFalse,
        VisibleOnFalseCollapsedOnTrue,
        VisibleOnFalseHiddenOnTrue,

        VisibleOnTrueCollapsedOnFalseElseVisible,
        VisibleOnTrueCollapsedOnFalseElseHidden,
        VisibleOnTrueHiddenOnFalseElseCollapsed,
        VisibleOnTrueHiddenOnFalseElseVisible,

        VisibleOnFalseCollapsedOnTrueElseVisible,
        VisibleOnFalseCollapsedOnTrueElseHidden,
        VisibleOnFalseHiddenOnTrueElseCollapsed,
        VisibleOnFalseHiddenOnTrueElseVisible
    }
}
