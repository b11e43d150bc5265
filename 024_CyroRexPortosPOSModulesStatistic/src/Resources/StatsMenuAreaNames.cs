/*
 * Holds the key of the statistics toolbar menu area; nameof makes its value equal its own name.
 */
namespace CyroRex.Portos.POS.Modules.StatisticsModule.Resources
{
    internal static class StatsMenuAreaNames
    {
        public const string StatsToolbarMenu = nameof(StatsToolbarMenu);
    }
}
