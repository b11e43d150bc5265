/*
 * Base for the statistics chart view models. It builds one OxyPlot PlotModel with the legend,
 * border, margins and text hidden, and an empty Items collection. Derived classes add their own
 * series to that model, refill Items and the series together in their SetData methods, and render
 * Items as text in GetStatsExport.
 */
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using OxyPlot;
using System.Collections.ObjectModel;

namespace CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels
{
    public abstract class ChartViewModelBase<T> : ViewModelBase, IChartViewModelBase<T>
    {
        public ObservableCollection<T> Items { get; set; }

        public PlotModel PlotModel { get; set; }

        public string Title { get; set; }

        internal ChartViewModelBase()
        {
            PlotModel = new PlotModel
            {
                IsLegendVisible = false,
                PlotAreaBorderThickness = new OxyThickness(0),
                PlotAreaBorderColor = OxyColors.Black,
                LegendBorderThickness = 0,
                LegendSymbolLength = 0,
                TextColor = OxyColors.Transparent,
                LegendBorder = OxyColors.Transparent,
                LegendTextColor = OxyColors.Transparent,
                LegendTitleColor = OxyColors.Transparent,
                LegendPlacement = LegendPlacement.Outside,
                LegendPadding = 0,
                LegendMargin = 0,
                PlotMargins = new OxyThickness(0),
                TitlePadding = 0
            };

            Items = new ObservableCollection<T>();
        }

        /// <summary>
        /// Empty means Items has no entries. A subclass may override this; the hourly chart does,
        /// and always reports non-empty.
        /// </summary>
        public virtual bool IsEmpty => Items.Count == 0;

        public abstract string GetStatsExport();
    }
}
