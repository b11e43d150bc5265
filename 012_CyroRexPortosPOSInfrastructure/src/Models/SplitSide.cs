/*
 * The two sides of a split, left and right.
 */
namespace CyroRex.Portos.POS.Infrastructure.Models
{
    public enum SplitSide
    {
        Left,
        Right
    }
}
