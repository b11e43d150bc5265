/*
 * Turns a dictionary of integer counts into a ring chart and a list of chart items kept in step
 * with its slices. SetData clears both, walks the entries from largest to smallest count, and
 * colors each from a repeating palette. It creates one item and one slice per entry, then sets
 * percentages from the clamped total and redraws. GetStatsExport prints those items as aligned
 * text rows under a title and separator.
 */
using CyroRex.Common.Extensions;
using CyroRex.Portos.POS.Modules.StatisticsModule.Models;
using CyroRex.Portos.POS.Modules.StatisticsModule.Resources;
using OxyPlot;
using OxyPlot.Series;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels
{
    internal class IntegerPieChartViewModel : ChartViewModelBase<IChartItem<int>>, IIntegerPieChartViewModel
    {
        private readonly PieSeries pieSeries;

        internal IntegerPieChartViewModel(string title)
        {
            Title = title;

            // The ring shape comes from an inner diameter of 0.6 inside a diameter of 1. Zero
            // stroke and tick lengths remove outlines and label leader lines.
            pieSeries = new PieSeries
            {
                Selectable = false,
                AreInsideLabelsAngled = false,
                LegendFormat = null,
                StrokeThickness = 0,
                InnerDiameter = 0.6,
                Diameter = 1,
                OutsideLabelFormat = "",
                InsideLabelFormat = "",
                InsideLabelPosition = 0,
                TickLabelDistance = 0,
                TickRadialLength = 0
            };

            // Slices is set to a list here so SetData can clear it and append to it in place.
            pieSeries.Slices = new List<PieSlice>();

            PlotModel.Series.Add(pieSeries);
        }

        public void SetData(IDictionary<string, int> data)
        {
            Items.Clear();
            // Items and slices are cleared together so their order and count stay matched; item i
            // and slice i share a color.
            pieSeries.Slices.Clear();

            List<string> colors = FlatUiColors.ColorsBRGL;
            int colorsCount = colors.Count;
            int colorsUsageCount = 0;

            foreach (var dataItem in data.OrderByDescending(pair => pair.Value))
            {
                // The post-increment means the first entry takes colors[0]. With a 4-color
                // palette, entries 1 and 5 share a color.
                string color = colors[colorsUsageCount++ % colorsCount];
                // The temporary percentage of 50 is overwritten after the loop.
                var chartItem = new ChartItem<int>
                {
                    Color = color,
                    Amount = dataItem.Value,
                    Description = dataItem.Key,
                    Percentage = 50
                };
                Items.Add(chartItem);

                // The count is converted to double for OxyPlot. A negative count becomes a
                // zero-size slice, but the item keeps its real Amount.
                var slice = new PieSlice(dataItem.Key, System.Math.Max(0, (double)dataItem.Value))
                {
                    Fill = OxyColor.Parse(color)
                };
                pieSeries.Slices.Add(slice);
            }

            // Only items that are ChartItemBase<int> reach the percentage step; any other item
            // would keep its placeholder value.
            var chartItems = Items.OfType<ChartItemBase<int>>().ToList();
            RecalculatePercentage(chartItems);

            // The true argument asks OxyPlot to update its data from the changed slices before
            // drawing.
            PlotModel.InvalidatePlot(true);
            RaiseAllPropertiesChanged();
        }

        /// <summary>
        /// Integer counts are summed as decimal after clamping to 0. Example: counts 3, 1 and 0
        /// total 4, giving 75.00, 25.00 and 0.00. A total of 0 leaves every percentage at 0.
        /// </summary>
        private void RecalculatePercentage(List<ChartItemBase<int>> chartItems)
        {
            decimal totalSum = chartItems.Sum(i => System.Math.Max(decimal.Zero, i.Amount));
            foreach (var chartItem in chartItems)
            {
                decimal value = System.Math.Max(decimal.Zero, chartItem.Amount);
                decimal percentage = totalSum != decimal.Zero ? (value / totalSum) * 100 : decimal.Zero;
                chartItem.Percentage = System.Math.Round(percentage, 2, MidpointRounding.AwayFromZero);
            }
        }

        public override string GetStatsExport()
        {
            const string sep = "----------------------------------------";
            var sb = new StringBuilder()
                .AppendLine()
                .AppendLine()
                .AppendLine(Title.Crop(40))
                .AppendLine(sep);
            if (Items.Count > 0)
            {
                foreach (var item in Items)
                {
                    // The count is printed with two decimals, such as 3.00, because the same N2
                    // format is used as in the decimal chart. The fields add up to 40 characters.
                    sb.AppendFormat(CultureInfo.InvariantCulture, "{0,-22} {1,9:N2} {2,6:N2}%", item.Description.Crop(22), item.Amount, item.Percentage)
                        .AppendLine();
                }
            }
            else
            {
                // With no items, only the title, separator and this resource message are written.
                sb.AppendLine(StatsUiMessages.lbl_data_empty_message);
            }

            return sb.ToString();
        }
    }
}
