/*
 * Names the relation a numeric comparison tests: equality or one of four orderings.
 */
namespace CyroRex.Portos.POS.Common.Converters
{
    public enum NumericComparsionResult
    {
        Equal,
        GreaterThan,
        GreaterThanOrEqualTo,
        SmallerThan,
        SmallerThanOrEqualTo
    }
}
