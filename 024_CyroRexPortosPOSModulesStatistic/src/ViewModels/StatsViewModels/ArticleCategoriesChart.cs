/*
 * A MoneyPieChartViewModel for article categories. SetData passes the ArticleCategories part of
 * the stats to the base chart. GetStatsExport returns the base chart's export text when the
 * article categories print section is enabled and null when it is not. The principal argument is
 * not used.
 */
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.StatisticsModule.Configuration;
using CyroRex.Portos.POS.Modules.StatisticsModule.Resources;

namespace CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels.StatsViewModels
{
    internal class ArticleCategoriesChart : MoneyPieChartViewModel, IStatisticsViewModel
    {
        private readonly IStatisticsModuleSettings settings;

        public ArticleCategoriesChart(IStatisticsModuleSettings settings) : base(StatsUiMessages.lbl_articleCategoriesStats)
        {
            this.settings = settings ?? throw new System.ArgumentNullException(nameof(settings));
        }

        public void SetData(IStats stats)
        {
            SetData(stats.ArticleCategories);
        }

        public string GetStatsExport(Principal principal)
        {
            // Null means the section is switched off, which differs from an empty export, so
            // anything combining sections has to handle null.
            if (!settings.PrintArticleCategoriesSection)
                return null;

            return GetStatsExport();
        }
    }
}
