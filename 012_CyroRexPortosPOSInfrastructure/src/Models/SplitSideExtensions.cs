namespace CyroRex.Portos.POS.Infrastructure.Models
{
    public static class SplitSideExtensions
    {
        /// <summary>
        /// The other side of a split.
        /// </summary>
        public static SplitSide Opposite(this SplitSide self)
        {
            return self == SplitSide.Left ? SplitSide.Right : SplitSide.Left;
        }
    }
}
