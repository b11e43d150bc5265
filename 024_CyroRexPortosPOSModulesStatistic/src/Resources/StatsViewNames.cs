/*
 * Names of the statistics views; each value is the same text as its constant's name, so changing a
 * value changes the key that every lookup uses.
 */
namespace CyroRex.Portos.POS.Modules.StatisticsModule.Resources
{
	internal class StatsViewNames
	{
		internal const string StatsView = "StatsView";
		internal const string TotalAmountStatsView = "TotalAmountStatsView";
		internal const string PaymentTypesStatsView = "PaymentTypesStatsView";
		internal const string ArticleCategoriesStatsView = "ArticleCategoriesStatsView";
		internal const string HourlySalesStatsView = "HourlySalesStatsView";
		internal const string VatCatgoriesSalesStatsView = "VatCatgoriesSalesStatsView";
		internal const string UserSalesStatsView = "UserSalesStatsView";
	}
}
