/*
 * Turns a dictionary of Money values into a ring chart and a matching list of chart items, ordered
 * by amount from largest to smallest. SetData clears both, assigns each entry a color from a
 * repeating palette, and adds one item and one slice per entry. It then computes each item's
 * percentage of the clamped total and redraws the model. GetStatsExport writes one text row per
 * item with the amount, its currency label and the percentage.
 */
using CyroRex.Common.Extensions;
using CyroRex.Math;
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
    internal class MoneyPieChartViewModel : ChartViewModelBase<IChartItem<Money>>, IMoneyPieChartViewModel
    {
        private readonly PieSeries pieSeries;

        internal MoneyPieChartViewModel(string title)
        {
            Title = title;

            // An inner diameter of 0.6 within a diameter of 1 gives a ring. The empty label
            // formats and zero tick lengths leave the ring without drawn labels.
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

        public void SetData(IDictionary<string, Money> data)
        {
            Items.Clear();
            // Both lists are cleared so that a repeated SetData call replaces the chart instead of
            // appending to it.
            pieSeries.Slices.Clear();

            List<string> colors = FlatUiColors.ColorsBRGL;
            int colorsCount = colors.Count;
            int colorsUsageCount = 0;

            // Entries are ordered by the numeric Amount of each Money value. The currency is not
            // part of the ordering.
            foreach (var dataItem in data.OrderByDescending(pair => pair.Value.Amount))
            {
                // The palette index repeats: with 6 colors, the seventh entry reuses the first
                // color.
                string color = colors[colorsUsageCount++ % colorsCount];
                // The percentage of 50 is only a placeholder until RecalculatePercentage runs.
                var chartItem = new ChartItem<Money>
                {
                    Color = color,
                    Amount = dataItem.Value,
                    Description = dataItem.Key,
                    Percentage = 50
                };
                Items.Add(chartItem);

                // Only Money.Amount is drawn, clamped at 0, so a negative amount keeps its row but
                // has no visible slice.
                var slice = new PieSlice(dataItem.Key, System.Math.Max(0, (double)dataItem.Value.Amount))
                {
                    Fill = OxyColor.Parse(color)
                };
                pieSeries.Slices.Add(slice);
            }

            // OfType keeps the items that are ChartItemBase<Money>, the type whose Percentage the
            // next step sets.
            var chartItems = Items.OfType<ChartItemBase<Money>>().ToList();
            RecalculatePercentage(chartItems);

            // Slices were changed in place, so InvalidatePlot(true) asks OxyPlot to re-read its
            // data before the next draw.
            PlotModel.InvalidatePlot(true);
            RaiseAllPropertiesChanged();
        }

        /// <summary>
        /// Example: 120, 80 and -20 give a total of 200, because -20 counts as 0, so the
        /// percentages are 60.00, 40.00 and 0.00. If the total is 0, every item gets 0.
        /// </summary>
        protected void RecalculatePercentage(List<ChartItemBase<Money>> chartItems)
        {
            decimal totalSum = chartItems.Sum(i => System.Math.Max(decimal.Zero, i.Amount.Amount));
            foreach (var chartItem in chartItems)
            {
                decimal value = System.Math.Max(decimal.Zero, chartItem.Amount.Amount);
                decimal percentage = totalSum != decimal.Zero ? (value / totalSum) * 100 : decimal.Zero;
                chartItem.Percentage = System.Math.Round(percentage, 2, MidpointRounding.AwayFromZero);
            }
        }

        public override string GetStatsExport()
        {
            var sb = new StringBuilder()
                .AppendLine()
                .AppendLine()
                .AppendLine(Title.Crop(40))
                .AppendLine("----------------------------------------");
            if (Items.Count > 0)
            {
                foreach (var item in Items)
                {
                    // The description is cropped to 18 to make room for the 3-character currency
                    // column. The row stays at 40 characters: 18+1+9+1+3+1+6+1.
                    sb.AppendFormat(CultureInfo.InvariantCulture, "{0,-18} {1,9:N2} {2,3} {3,6:N2}%", item.Description.Crop(18), item.Amount.Amount, item.Amount.CurrencyLabel, item.Percentage)
                        .AppendLine();
                }
            }
            else
            {
                // An empty chart still exports its header, followed by the resource message.
                sb.AppendLine(StatsUiMessages.lbl_data_empty_message);
            }

            return sb.ToString();
        }
    }
}
