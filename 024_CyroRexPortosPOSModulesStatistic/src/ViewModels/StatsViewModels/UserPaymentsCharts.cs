/*
 * A collection with one MoneyPieChartViewModel per entry of the stats' UserPaymentsSales. Each
 * chart's title comes from a format message filled with the entry key. GetStatsExport returns null
 * when the user payments section is disabled and otherwise concatenates every chart's export.
 */
using CyroRex.Common.Extensions;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.StatisticsModule.Configuration;
using CyroRex.Portos.POS.Modules.StatisticsModule.Resources;
using System.Collections.ObjectModel;
using System.Text;

namespace CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels.StatsViewModels
{
    internal class UserPaymentsCharts : ObservableCollection<IMoneyPieChartViewModel>, IStatisticsViewModel
    {
        private readonly IStatisticsModuleSettings settings;

        public UserPaymentsCharts(IStatisticsModuleSettings settings)
        {
            this.settings = settings ?? throw new System.ArgumentNullException(nameof(settings));
        }

        public void SetData(IStats stats)
        {
            this.Clear();

            // Charts keep the dictionary's enumeration order. Unlike the PLU sections, the keys
            // are not sorted here.
            foreach (var data in stats.UserPaymentsSales)
            {
                var chartVM = new MoneyPieChartViewModel(StatsUiMessages.lbl_userPaymentsSalesStats.FormatWith(data.Key));
                chartVM.SetData(data.Value);

                Add(chartVM);
            }
        }

        public string GetStatsExport(Principal principal)
        {
            if (!settings.PrintUserPaymentsSection)
                return null;

            // No device or role check applies here. An empty collection yields an empty string,
            // not null.
            var buffer = new StringBuilder();

            foreach (var chartVM in this)
            {
                buffer.Append(chartVM.GetStatsExport());
            }

            return buffer.ToString();
        }
    }
}
