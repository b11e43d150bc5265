/*
 * Draws sales per hour as a column chart with an hour category axis and a hidden value axis. It
 * keeps a parallel list of hourly items for the text export. SetData rebuilds the labels, columns
 * and items together from one IHourlySalesStats, alternating two colors by hour. It then sets each
 * item's share of the non-negative total and redraws. Unlike the base, it turns the legend and
 * black text back on so the axis labels show.
 */
using CyroRex.Common.Extensions;
using CyroRex.Math;
using CyroRex.Portos.POS.Modules.StatisticsModule.Models;
using CyroRex.Portos.POS.Modules.StatisticsModule.Resources;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels
{
    internal class HourlyChartViewModel : ChartViewModelBase<IHourlyChartItem>, IHourlyChartViewModel
    {
        private readonly CategoryAxis categories;
        private readonly ColumnSeries columnSeries;

        public HourlyChartViewModel(string title)
        {
            Title = title;

            // These settings override the base model, which makes all text transparent and hides
            // the legend.
            PlotModel.PlotAreaBorderThickness = new OxyThickness(0);
            PlotModel.LegendSymbolLength = 16;
            PlotModel.TextColor = OxyColors.Black;
            PlotModel.IsLegendVisible = true;
            PlotModel.LegendBorder = OxyColors.Transparent;
            PlotModel.LegendBorderThickness = 0;
            PlotModel.LegendPlacement = LegendPlacement.Outside;
            PlotModel.LegendPadding = 0;
            PlotModel.LegendMargin = 0;
            // The axis is assigned inside the call so that SetData can clear and refill its labels
            // later. GapWidth 0 leaves no space between neighbouring columns.
            PlotModel.Axes.Add(
                categories = new CategoryAxis
                {
                    GapWidth = 0,
                    MinorStep = 1,
                    IsPanEnabled = false,
                    IsZoomEnabled = false,
                    Title = "Hodina",
                    AxislineThickness = 0,
                    IsAxisVisible = true,
                    MajorGridlineThickness = 0,
                    ExtraGridlineThickness = 0
                }
            );
            // The value axis is hidden and held at 0 from below, and panning and zooming are off,
            // so columns always rise from the baseline.
            PlotModel.Axes.Add(
                new LinearAxis
                {
                    AbsoluteMinimum = 0,
                    MinimumPadding = 0,
                    IsPanEnabled = false,
                    IsZoomEnabled = false,
                    IsAxisVisible = false
                }
            );
            PlotModel.Series.Add(
                columnSeries = new ColumnSeries
                {
                    LabelFormatString = "",
                    LabelPlacement = LabelPlacement.Outside,
                    LabelMargin = 5,
                    StrokeThickness = 0,
                }
            );
        }

        /// <summary>
        /// Reports non-empty even when Items has no entries, replacing the count check in the base.
        /// </summary>
        public override bool IsEmpty => false;

        public void SetData(IHourlySalesStats data)
        {
            categories.Labels.Clear();
            columnSeries.Items.Clear();

            Items.Clear();

            OxyColor color1 = OxyColor.Parse(FlatUiColors.ColorAmethist);
            OxyColor color2 = OxyColor.Parse(FlatUiColors.ColorWisteria);
            // Each unit gets one label, one column and one item, all indexed from 0. The label is
            // the index as text, and CategoryIndex ties the column to that label.
            for (byte hr = 0; hr < data.UnitsCount; ++hr)
            {
                // Even hours use the second color and odd hours the first: hour 0 is Wisteria,
                // hour 1 Amethist, hour 2 Wisteria again.
                OxyColor oxyColor = hr % 2 == 0 ? color2 : color1;

                categories.Labels.Add(hr.ToString());
                // The Money amount is converted to double for OxyPlot. Unlike the pie charts, a
                // negative value is not clamped here.
                columnSeries.Items.Add(
                    new ColumnItem
                    {
                        Value = (double)data[hr].Amount,
                        CategoryIndex = hr,
                        Color = oxyColor
                    }
                );

                // The whole Money value is kept, so the export can print its currency label next
                // to the amount.
                Items.Add(new HourlyChartItem { Amount = data[hr], Hour = hr });
            }

            // Items holds IHourlyChartItem. OfType keeps only those that are ChartItemBase<Money>,
            // the type the percentage step takes.
            var chartItems = Items.OfType<ChartItemBase<Money>>().ToList();
            RecalculatePercentage(chartItems);

            PlotModel.InvalidatePlot(true);
            RaiseAllPropertiesChanged();
        }

        /// <summary>
        /// Same scheme as the pie charts, applied to Money.Amount. Example: hours with 200, 0 and
        /// 300 give 40.00, 0.00 and 60.00. A zero or all-negative total gives every hour 0.
        /// </summary>
        protected void RecalculatePercentage(System.Collections.Generic.List<ChartItemBase<Money>> chartItems)
        {
            var totalAmount = chartItems.Sum(i => System.Math.Max(decimal.Zero, i.Amount.Amount));
            foreach (var chartItem in chartItems)
            {
                decimal value = System.Math.Max(decimal.Zero, chartItem.Amount.Amount);
                decimal percentage = totalAmount != decimal.Zero ? (value / totalAmount) * 100 : decimal.Zero;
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
                    // Hour padded left to 18, amount in 9 with two decimals, currency label in 3
                    // and percentage in 6. With the spaces and % sign that is 40 characters,
                    // matching the separator.
                    sb.AppendFormat(CultureInfo.InvariantCulture, "{0,-18} {1,9:N2} {2,3} {3,6:N2}%", item.Hour, item.Amount.Amount, item.Amount.CurrencyLabel, item.Percentage)
                        .AppendLine();
                }
            }
            else
            {
                // Items is empty only before the first SetData or when UnitsCount is 0.
                sb.AppendLine(StatsUiMessages.lbl_data_empty_message);
            }

            return sb.ToString();
        }
    }
}
