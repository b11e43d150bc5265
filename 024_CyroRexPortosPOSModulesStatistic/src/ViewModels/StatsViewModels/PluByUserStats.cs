/*
 * Holds one PLUStatsViewModel per user, taken from the stats' UserPlus dictionary in key order
 * with each user's items sorted by name. GetStatsExport returns null when the PLU-by-user print
 * section is off. It returns an empty string unless the device allows PLU printing and the
 * principal is a Manager. Otherwise it concatenates each child's export in order.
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
    internal class PluByUserStats : ObservableCollection<IPLUStatsViewModel>, IStatisticsViewModel
    {
        private readonly IStatisticsModuleSettings settings;

        public PluByUserStats(IStatisticsModuleSettings settings)
        {
            this.settings = settings ?? throw new System.ArgumentNullException(nameof(settings));
        }

        public void SetData(IStats stats)
        {
            // Clearing first makes SetData idempotent for the same stats and drops users missing
            // from the new data.
            Clear();

            foreach (var data in stats.UserPlus.OrderBy(i => i.Key))
            {
                var categoryName = data.Key;

                var items = data.Value.OrderBy(i => i.Name);
                // The dictionary key is appended to the heading as the user's label.
                var plusVM = new PLUStatsViewModel("Tovary zamestnanca " + categoryName);
                plusVM.SetData(items);

                Add(plusVM);
            }
        }

        public string GetStatsExport(Principal principal)
        {
            if (!settings.PrintPlusByUserSection)
                return null;

            var buffer = new StringBuilder();

            var device = principal.Identity.GetDevice();

            // The gate is the same as in the article category variant: both the device setting and
            // the Manager role are required.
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
