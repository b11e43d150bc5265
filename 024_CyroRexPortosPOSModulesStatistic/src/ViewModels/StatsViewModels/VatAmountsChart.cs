/*
 * Shows VAT-rate sales as a ring pie chart and as a list of chart items, and renders them as a
 * fixed-width text block for printing. Either SetData overload rebuilds the items and slices
 * together, ordered by total amount. RecalculatePercentage then sets each share, the plot is
 * redrawn and bindings are notified. GetStatsExport reads the same items, so it reflects the last
 * SetData, and returns null when the VAT section switch is off.
 */
namespace CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels.StatsViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using CyroRex.Common.Extensions;
    using CyroRex.Math;
    using CyroRex.mPOS.Core.Models;
    using CyroRex.Portos.POS.Infrastructure.Services;
    using CyroRex.Portos.POS.Modules.StatisticsModule.Configuration;
    using CyroRex.Portos.POS.Modules.StatisticsModule.Models;
    using CyroRex.Portos.POS.Modules.StatisticsModule.Resources;
    using OxyPlot;
    using OxyPlot.Series;

    /// <summary>
    /// Each item's Amount is a whole VatAmountStatsItem, not a number, so the rate, VAT and total
    /// stay available to the export.
    /// </summary>
    internal class VatAmountsChart : ChartViewModelBase<IChartItem<VatAmountStatsItem>>, IStatisticsViewModel
    {
        #region Fields

        /// <summary>
        /// The one series held in PlotModel; SetData clears and refills its slices instead of
        /// replacing it.
        /// </summary>
        private readonly PieSeries pieSeries;
        /// <summary>
        /// Read only in GetStatsExport, to check whether the VAT section is printed.
        /// </summary>
        private readonly IStatisticsModuleSettings settings;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Throws ArgumentNullException for null settings, because the export needs them later.
        /// </summary>
        public VatAmountsChart(IStatisticsModuleSettings settings)
        {
            this.settings = settings ?? throw new ArgumentNullException(nameof(settings));
            this.Title = StatsUiMessages.lbl_vatRatesSalesStats;
            // Draws a ring whose hole is 0.6 of the diameter. Slices cannot be selected, and empty
            // label formats with zero tick lengths hide all labels and ticks on the slices.
            this.pieSeries = new PieSeries
            {
                Selectable = false,
                LegendFormat = null,
                AreInsideLabelsAngled = false,
                StrokeThickness = 0,
                InnerDiameter = 0.6,
                Diameter = 1,
                Slices = new List<PieSlice>(),
                OutsideLabelFormat = "",
                InsideLabelFormat = "",
                InsideLabelPosition = 0,
                TickLabelDistance = 0,
                TickRadialLength = 0,
            };

            // Added once here; without this, slices added in SetData would never be drawn.
            this.PlotModel.Series.Add(pieSeries);
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Explicit implementation, reached only through IStatisticsViewModel. It maps each VAT
        /// summary entry to a VatAmountStatsItem, taking the currency from the VAT amount.
        /// </summary>
        void IStatisticsViewModel.SetData(IStats stats)
        {
            // Select is lazy, so the mapping runs only when SetData enumerates the sequence.
            var data = stats.VatAmounts.Select(i => new VatAmountStatsItem(i.Rate, i.VatAmount.CurrencyLabel)
            {
                TotalAmount = i.Amount,
                VatAmount = i.VatAmount,
            });

            this.SetData(data);
        }

        /// <summary>
        /// Replaces all chart data. Null input throws ArgumentNullException before anything is
        /// cleared, so the old items survive a null call.
        /// </summary>
        public void SetData(IEnumerable<VatAmountStatsItem> data)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            // Items and slices are cleared together so they stay parallel, one slice per item in
            // the same order.
            this.Items.Clear();
            this.pieSeries.Slices.Clear();

            // Largest total first; this order drives item order, slice order, color assignment and
            // export row order.
            var progressData = data.OrderByDescending(i => i.TotalAmount);
            var colors = FlatUiColors.ColorsBRGL;
            int colorsCount = colors.Count;
            int index = 0;
            foreach (var progressItem in progressData)
            {
                // Colors repeat in a cycle: with n colors, item n gets the same color as item 0.
                var color = colors[index++ % colorsCount];

                // Percentage starts at 50 and is replaced by RecalculatePercentage after the loop.
                var chartItem = new ChartItem<VatAmountStatsItem>
                {
                    Color = color,
                    Amount = progressItem,
                    Description = $"Sadzba DPH {progressItem.VatRate.ToString("0.##", CultureInfo.InvariantCulture)}%",
                    Percentage = 50m
                };
                this.Items.Add(chartItem);

                // The slice size is the total amount cast to double; OxyPlot computes the slice
                // angles from these values.
                var newSlice = new PieSlice(chartItem.Description, (double)progressItem.TotalAmount.Amount)
                {
                    Fill = OxyColor.Parse(color)
                };
                this.pieSeries.Slices.Add(newSlice);
            }

            // Keeps only items whose type derives from ChartItemBase, because Percentage is set
            // through that type.
            var chartItems = this.Items.OfType<ChartItemBase<VatAmountStatsItem>>().ToList();
            this.RecalculatePercentage(chartItems);
            // Passing true asks OxyPlot to update the series data as well as redraw.
            this.PlotModel.InvalidatePlot(true);
            // Notifies bindings after items, percentages and plot are all updated.
            this.RaiseAllPropertiesChanged();
        }

        /// <summary>
        /// Gives each item its share of the total as a percentage rounded to two places with
        /// midpoint away from zero. Negative totals count as 0 in both the sum and the item, and a
        /// zero sum gives every item 0. For example, totals 30 and 10 give 75 and 25.
        /// </summary>
        private void RecalculatePercentage(List<ChartItemBase<VatAmountStatsItem>> chartItems)
        {
            decimal sum = chartItems.Sum(i => Math.Max(0, i.Amount.TotalAmount.Amount));
            foreach (var chartItem in chartItems)
            {
                var value = Math.Max(0m, chartItem.Amount.TotalAmount.Amount);
                var progress = sum != 0 ? (value / sum) * 100 : 0;
                chartItem.Percentage = Math.Round(progress, 2, MidpointRounding.AwayFromZero);
            }
        }

        /// <summary>
        /// Ignores the principal and returns the same text as the parameterless export.
        /// </summary>
        public string GetStatsExport(Principal principal)
        {
            return this.GetStatsExport();
        }

        public override string GetStatsExport()
        {
            // Null, not an empty string, marks this section as switched off.
            if (!settings.PrintVatAmountsSection)
            {
                return null;
            }

            // Two blank lines set this section apart from the previous one, followed by the title
            // and a column header.
            var text = new StringBuilder()
                            .AppendLine()
                            .AppendLine()
                            .AppendLine(this.Title.Crop(40))
                            .AppendLine("Sadzba---------Daň---------Obrat--Podiel");

            if (this.Items.Count > 0)
            {
                foreach (var item in this.Items)
                {
                    // Builds one row per item in item order. For example, rate 20, VAT 102.87 EUR,
                    // total 123.45 EUR and share 9.01 print as "20 %    102.87 EUR    123.45 EUR
                    // 9.01%". The invariant culture keeps a period as the decimal separator.
                    text.AppendFormat(
                            CultureInfo.InvariantCulture,
                            "{0,-3:0.##}% {1,9:N2} {2,3} {3,9:N2} {4,3} {5,6:N2}%",
                            item.Amount.VatRate,
                            item.Amount.VatAmount.Amount,
                            item.Amount.VatAmount.CurrencyLabel,
                            item.Amount.TotalAmount.Amount,
                            item.Amount.TotalAmount.CurrencyLabel,
                            item.Percentage)
                        .AppendLine();
                }
            }
            else
            {
                // With no items, a message line is printed in place of rows, so the header still
                // appears.
                text.AppendLine(StatsUiMessages.lbl_data_empty_message);
            }

            return text.ToString();
        }

        #endregion Methods
    }
}
