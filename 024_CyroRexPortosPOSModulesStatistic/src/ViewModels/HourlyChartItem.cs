/*
 * Chart value in Money tagged with the hour it belongs to.
 */
namespace CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels
{
	internal class HourlyChartItem : Models.ChartItemBase<CyroRex.Math.Money>, IHourlyChartItem
	{
		public byte Hour { get; set; }
	}
}
