/*
 * Shows per-employee discount totals as an OxyPlot donut chart plus a list of chart items, and
 * formats them as a fixed-width text export. SetData sorts the items by discount amount from
 * highest to lowest, then fills Items and the pie slices in parallel with cycled palette colors.
 * It then recomputes each item's percentage share, redraws the plot and raises property change
 * notifications. GetStatsExport prints one row per item from Items, so SetData must run first for
 * the export to contain data.
 */
using CyroRex.Common.Extensions;
using CyroRex.mPOS.Core;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.StatisticsModule.Configuration;
using CyroRex.Portos.POS.Modules.StatisticsModule.Models;
using CyroRex.Portos.POS.Modules.StatisticsModule.Resources;
using OxyPlot;
using OxyPlot.Series;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels.StatsViewModels
{
    internal class UsersDiscountChart : ChartViewModelBase<IChartItem<DiscountStatsItem>>, IStatisticsViewModel
    {
        /// <summary>
        /// The single pie series added to the PlotModel in the constructor. SetData refills its
        /// slices instead of replacing the series.
        /// </summary>
        private readonly PieSeries pieSeries;
        private readonly IStatisticsModuleSettings settings;

        public UsersDiscountChart(IStatisticsModuleSettings settings)
        {
            this.settings = settings ?? throw new System.ArgumentNullException(nameof(settings));

            Title = StatsUiMessages.lbl_userDiscountSaleStats;

            // With InnerDiameter 0.6 and Diameter 1 the pie is drawn as a ring. The empty label
            // formats and zero tick lengths leave the plot without slice labels, so names and
            // shares appear only through Items and the export.
            pieSeries = new PieSeries
            {
                AreInsideLabelsAngled = false,
                StrokeThickness = 0.0,
                InnerDiameter = 0.6,
                Diameter = 1,
                OutsideLabelFormat = "",
                InsideLabelFormat = "",
                InsideLabelPosition = 0,
                TickLabelDistance = 0,
                TickRadialLength = 0,
                Selectable = false,
                LegendFormat = null,
                Slices = new List<PieSlice>()
            };

            PlotModel.Series.Add(pieSeries);
        }

        /// <summary>
        /// When stats or UserDiscounts is null, the null-conditional chain passes null on, and
        /// SetData then throws ArgumentNullException.
        /// </summary>
        void IStatisticsViewModel.SetData(IStats stats)
        {
            SetData(stats?.UserDiscounts?.Values);
        }

        public void SetData(IEnumerable<DiscountStatsItem> data)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            // Items and slices are cleared together so that the two lists stay index-aligned, with
            // the same items and colors, across repeated calls.
            Items.Clear();
            pieSeries.Slices.Clear();

            var sortedData = data.OrderByDescending(i => i.TotalDiscountAmount);
            
            var colors = FlatUiColors.ColorsBRGL;
            var count = colors.Count;
            var index = 0;

            foreach (var item in sortedData)
            {
                // The modulo makes colors wrap around. For example, with a 4-color palette, the
                // fifth item gets colors[0] again.
                string color = colors[index++ % count];

                var chartItem = new ChartItem<DiscountStatsItem>
                {
                    Color = color,
                    Amount = item,
                    Description = item.EmployeeName,
                    Percentage = 50,
                };
                Items.Add(chartItem);

                // The slice value is the raw discount amount. The percentage shown in the list
                // comes from RecalculatePercentage, which clamps negative amounts to zero.
                var pieSlice = new PieSlice(chartItem.Description, (double)item.TotalDiscountAmount.Amount)
                {
                    Fill = OxyColor.Parse(color),
                };
                pieSeries.Slices.Add(pieSlice);
            }

            // Only items that are ChartItemBase instances are passed on, so only those get a
            // recalculated Percentage.
            var chartItems = Items.OfType<ChartItemBase<DiscountStatsItem>>().ToList();

            RecalculatePercentage(chartItems);

            PlotModel.InvalidatePlot(true);

            RaiseAllPropertiesChanged();
        }

        /// <summary>
        /// Computes each item's share of the total discount, treating negative amounts as 0 in both
        /// the sum and the item. For example, amounts 30, 10 and -5 give a sum of 40 and shares of
        /// 75.00, 25.00 and 0.00. When the sum is 0, every item gets 0 instead of a division by
        /// zero.
        /// </summary>
        private void RecalculatePercentage(List<ChartItemBase<DiscountStatsItem>> chartItems)
        {
            var sum = chartItems.Sum(i => System.Math.Max(0m, i.Amount.TotalDiscountAmount.Amount));

            foreach (var item in chartItems)
            {
                var itemAmount = System.Math.Max(0m, item.Amount.TotalDiscountAmount.Amount);
                
                var percentage = sum != 0
                    ? (itemAmount / sum) * 100
                    : 0;

                // Shares are rounded to two decimals with midpoint values rounded away from zero,
                // for example 12.345 becomes 12.35.
                item.Percentage = System.Math.Round(percentage, 2, MidpointRounding.AwayFromZero);
            }
        }

        public string GetStatsExport(Principal principal)
        {
            // The principal is ignored. The print setting check lives in the override, so it also
            // applies when the parameterless export is called directly.
            return GetStatsExport();
        }

        public override string GetStatsExport()
        {
            if (!settings.PrintUserDiscountsSection)
                return null;

            // The title is cropped to 40 characters and preceded by two blank lines, followed by a
            // fixed column header line.
            var buffer = new System.Text.StringBuilder()
                .AppendLine().AppendLine().AppendLine(Title.Crop(40))
                .AppendLine("Meno-------Doklady-Položky-Obrat--Podiel");

            if (Items.Count > 0)
            {
                foreach (var item in Items)
                {
                    // Columns: name left-aligned and cropped to 13 characters, ticket count
                    // right-aligned to width 4, item count left-aligned to width 3, amount width
                    // 9, percentage width 6. Amount and percentage use N2 under the invariant
                    // culture, so they get a '.' decimal point and ',' group separators.
                    buffer.AppendFormat(System.Globalization.CultureInfo.InvariantCulture,
                        "{0,-13} {1,4} {2,-3} {3,9:N2} {4,6:N2}%",
                        item.Amount.EmployeeName.Crop(13),
                        item.Amount.DiscountedTicketsCount,
                        item.Amount.DiscountedTicketItemsCount,
                        item.Amount.TotalDiscountAmount.Amount,
                        item.Percentage).AppendLine();
                }
            }
            else
            {
                // With no items, a message line replaces the rows, so the export is never just a
                // header.
                buffer.AppendLine(StatsUiMessages.lbl_data_empty_message);
            }

            return buffer.ToString();
        }
    }
}
