/*
 * View model for the product statistics table. It holds a title, the rows, totals of quantity and
 * amount, and a text export. SetData replaces the rows, and GetStatsExport renders them.
 */
namespace CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels
{
    using System.Collections.Generic;
    using CyroRex.Math;
    using CyroRex.Portos.POS.Modules.StatisticsModule.Models;

    public interface IPLUStatsViewModel
    {
        string Title { get; }

        IList<IPluStatsItem> Data { get; }

        decimal TotalQuantityAmount { get; }

        string TotalQuantityUnit { get; }

        Money TotalAmount { get; }

        void SetData(IEnumerable<IPluStatsItem> data);

        string GetStatsExport();
    }
}
