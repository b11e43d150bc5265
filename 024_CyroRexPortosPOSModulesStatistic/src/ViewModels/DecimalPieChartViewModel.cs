/*
 * Turns a dictionary of decimal values into a ring chart and a matching list of chart items.
 * SetData clears both, sorts the entries by value in descending order, and gives each entry a
 * color from a repeating palette. It adds one item and one slice per entry, then recomputes each
 * item's percentage against the non-negative total and redraws. GetStatsExport writes the items as
 * fixed-width text lines under the cropped title.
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
    internal class DecimalPieChartViewModel : ChartViewModelBase<IChartItem<decimal>>, IDecimalPieChartViewModel
    {
        private readonly PieSeries pieSeries;

        internal DecimalPieChartViewModel(string title)
        {
            Title = title;

            // An inner diameter of 0.6 against a diameter of 1 draws a ring rather than a full
            // disc.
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

            pieSeries.Slices = new List<PieSlice>();

            PlotModel.Series.Add(pieSeries);
        }

        public void SetData(IDictionary<string, decimal> data)
        {
            Items.Clear();
            pieSeries.Slices.Clear();

            List<string> colors = FlatUiColors.ColorsBRGL;
            int colorsCount = colors.Count;
            int colorsUsageCount = 0;

            foreach (var dataItem in data.OrderByDescending(pair => pair.Value))
            {
                // The counter wraps through the palette: with 5 colors, the sixth entry reuses the
                // first color.
                string color = colors[colorsUsageCount++ % colorsCount];
                // The percentage of 50 is replaced by RecalculatePercentage once every item has
                // been added.
                var chartItem = new ChartItem<decimal>
                {
                    Color = color,
                    Amount = dataItem.Value,
                    Description = dataItem.Key,
                    Percentage = 50
                };
                Items.Add(chartItem);

                // A negative value is clamped to 0 for the slice, as RecalculatePercentage also
                // does. Such an entry keeps its row with its real Amount but draws no area.
                var slice = new PieSlice(dataItem.Key, System.Math.Max(0, (double)dataItem.Value))
                {
                    Fill = OxyColor.Parse(color)
                };
                pieSeries.Slices.Add(slice);
            }

            // OfType narrows Items to ChartItemBase<decimal>, the type the percentage step takes.
            // An item of any other type would be skipped and keep its old Percentage.
            var chartItems = Items.OfType<ChartItemBase<decimal>>().ToList();
            RecalculatePercentage(chartItems);

            // InvalidatePlot(true) makes OxyPlot re-read the slices it was given before redrawing.
            // Without it, the replaced slices would not show.
            PlotModel.InvalidatePlot(true);
            RaiseAllPropertiesChanged();
        }

        /// <summary>
        /// Example: amounts 30, -5 and 10 give a total of 40, because -5 counts as 0, so the
        /// percentages are 75.00, 0.00 and 25.00. If every amount is zero or negative, every item
        /// gets 0 and nothing is divided by zero.
        /// </summary>
        private void RecalculatePercentage(List<ChartItemBase<decimal>> chartItems)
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
                    // Description padded left to 22, amount right-aligned in 9 with two decimals
                    // and group separators, and percentage in 6. That makes 22+1+9+1+6+1 = 40
                    // characters, the separator width. The invariant culture keeps '.' as the
                    // decimal point.
                    sb.AppendFormat(CultureInfo.InvariantCulture, "{0,-22} {1,9:N2} {2,6:N2}%", item.Description.Crop(22), item.Amount, item.Percentage)
                        .AppendLine();
                }
            }
            else
            {
                // With no items the export still has the blank lines, title and separator, then
                // the resource message.
                sb.AppendLine(StatsUiMessages.lbl_data_empty_message);
            }

            return sb.ToString();
        }
    }
}
