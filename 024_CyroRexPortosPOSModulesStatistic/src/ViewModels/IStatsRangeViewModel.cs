namespace CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels
{
    using System;

    /// <summary>
    /// The period of the daily sales closings in the filter and the fiscal printer behind them.
    /// </summary>
    public interface IStatsRangeViewModel : IStatisticsViewModel
    {
        string FiscalName { get; }

        DateTime DateFrom { get; }

        DateTime DateTo { get; }

        bool IsEmpty { get; }
    }
}
