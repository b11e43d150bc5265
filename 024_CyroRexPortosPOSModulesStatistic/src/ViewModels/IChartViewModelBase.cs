/*
 * Shared shape of a chart view model: an observable item list for binding, an OxyPlot model, a
 * title, an empty flag and a plain-text export.
 */
namespace CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels
{
    using System.Collections.ObjectModel;
    using OxyPlot;

    public interface IChartViewModelBase<T>
    {
        ObservableCollection<T> Items { get; }

        PlotModel PlotModel { get; }

        string Title { get; }

        bool IsEmpty { get; }

        string GetStatsExport();
    }
}
