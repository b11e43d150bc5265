/*
 * Turns the totals from IStats into an ordered list of label/value tiles for display: turnover,
 * per-ticket and per-item averages, discount total and counts. GetStatsExport writes the same
 * tiles, in the same order, as "label: value" lines, or returns null when the total amounts print
 * section is disabled. SetData must run before the export, because the export only reads Items.
 */
using CyroRex.Math;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using CyroRex.Portos.POS.Modules.StatisticsModule.Configuration;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;

namespace CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels
{
    internal class TotalAmountStatsViewModel : ViewModelBase, ITotalAmountStatsViewModel, IStatisticsViewModel
    {
        private readonly IStatisticsModuleSettings settings;

        public TotalAmountStatsViewModel(IStatisticsModuleSettings settings)
        {
            this.settings = settings ?? throw new System.ArgumentNullException(nameof(settings));

            // Items is created once and has no setter, so SetData refills the same collection
            // instead of replacing it.
            this.Items = new ObservableCollection<TileViewModel>();
        }

        public ObservableCollection<TileViewModel> Items { get; }

        public void SetData(IStats stats)
        {
            var totalAmount = stats.TotalAmount;
            var ticketsCount = stats.TicketsCount;
            var ticketItemsCount = stats.TicketItemsCount;
            // Each average is guarded against a zero divisor and becomes 0 when there are no
            // tickets or no items.
            var itemsPerTicketAvg = ticketsCount != 0 ? ticketItemsCount / ticketsCount : 0;
            // For example, a total of 100 over 4 tickets gives 25. The result keeps the total
            // amount's currency label.
            var turnOverPerTicketAvg = new Money(ticketsCount != 0 ? totalAmount.Amount / ticketsCount : 0, totalAmount.CurrencyLabel);
            var turnOverPerTicketItemAvg = new Money(ticketItemsCount != 0 ? totalAmount.Amount / ticketItemsCount : 0, totalAmount.CurrencyLabel);
            var discountedTicketsCount = stats.DiscountedTicketsCount;
            var discountAmount = stats.DiscountAmount;

            // Clearing before adding keeps exactly eight tiles. The order of the Add calls also
            // sets the export line order.
            Items.Clear();
            Items.Add(new TileViewModel("Celkový obrat", totalAmount.ToString()));
            Items.Add(new TileViewModel("Priemerný obrat na účet", turnOverPerTicketAvg.ToString()));
            Items.Add(new TileViewModel("Priemerný obrat na položku účtu", turnOverPerTicketItemAvg.ToString()));
            Items.Add(new TileViewModel("Celková suma zliav", discountAmount.ToString()));
            Items.Add(new TileViewModel("Počet dokladov", ticketsCount.ToString()));
            Items.Add(new TileViewModel("Počet dokladov so zľavou", discountedTicketsCount.ToString()));
            Items.Add(new TileViewModel("Počet položiek", ticketItemsCount.ToString()));
            Items.Add(new TileViewModel("Priemerný počet položiek na účet", itemsPerTicketAvg.ToString()));
        }

        public string GetStatsExport(Principal principal)
        {
            if (!settings.PrintTotalAmountsSection)
                return null;

            var numberFormatInfo = CultureInfo.InvariantCulture;
            var buffer = new StringBuilder();

            foreach (var row in Items)
            {
                // Description is the label and Title the formatted value, giving lines such as
                // "label: value".
                buffer.AppendFormat(numberFormatInfo, "{0}: {1}", row.Description, row.Title).AppendLine();
            }

            return buffer.ToString();
        }
    }

    /// <summary>
    /// A plain label/value pair. Description holds the label and Title the already formatted value
    /// text.
    /// </summary>
    public class TileViewModel
    {
        public TileViewModel()
        {
        }
        public TileViewModel(string description, string title) : this()
        {
            Description = description;
            Title = title;
        }
        public string Description { get; set; }
        public string Title { get; set; }
    }
}
