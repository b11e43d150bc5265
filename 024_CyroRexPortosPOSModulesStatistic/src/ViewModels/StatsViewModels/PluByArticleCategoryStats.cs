/*
 * Holds one PLUStatsViewModel per article category, built from the stats' PLUs dictionary in key
 * order with each category's items ordered by name. GetStatsExport returns null when its print
 * section is disabled. It returns an empty string unless the device's PrintPluStats setting is on
 * and the principal has the Manager role. Otherwise it joins the child exports in collection
 * order.
 */
using CyroRex.mPOS.Core;
using CyroRex.mPOS.Core.Models.Security;
using CyroRex.Portos.POS.Infrastructure.Extensions;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.StatisticsModule.Configuration;
using CyroRex.Portos.POS.Modules.StatisticsModule.Models;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels.StatsViewModels
{
    internal class PluByArticleCategoryStats : ObservableCollection<IPLUStatsViewModel>, IStatisticsViewModel
    {
        private readonly IStatisticsModuleSettings settings;

        public PluByArticleCategoryStats(IStatisticsModuleSettings settings)
        {
            this.settings = settings ?? throw new System.ArgumentNullException(nameof(settings));
        }

        public void SetData(IStats stats)
        {
            // SetData rebuilds the collection from scratch, so calling it again replaces the
            // earlier categories instead of appending to them.
            Clear();

            foreach (var data in stats.PLUs.OrderBy(i => i.Key))
            {
                var categoryName = data.Key;

                var items = data.Value.OrderBy(i => i.Name);  // závisí od CultureInfo.CurrentCulture; urobené inak by nefungovalo triedenie podľa '-'
                // Each child's heading includes the dictionary key as the category name.
                var plusVM = new PLUStatsViewModel($"Tovary v skupine {categoryName}");
                plusVM.SetData(items);

                Add(plusVM);
            }
        }

        public string GetStatsExport(Principal principal)
        {
            if (!settings.PrintPlusByArticleCategorySection)
                return null;

            var buffer = new StringBuilder();

            // The device is read from the principal's identity, so both the setting and the role
            // check apply to the user who asks for the export.
            var device = principal.Identity.GetDevice();

            // If the device check or the Manager check fails, the section still produces an empty
            // string rather than null.
            if (device.Settings.PrintPluStats && principal.IsInRole(Roles.Manager))
            {
                foreach (var plusVM in this)
                {
                    buffer.Append(plusVM.GetStatsExport());
                }
            }

            return buffer.ToString();
        }
    }
}
