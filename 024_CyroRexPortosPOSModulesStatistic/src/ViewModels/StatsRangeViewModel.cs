/*
 * Works out the time span and the fiscal printer covered by the daily sales reports in the current
 * statistics filter, and turns them into a text header for an export. SetData orders the reports
 * by open date, newest first, and keeps the oldest and newest reports. GetStatsExport then reads
 * those two reports for their closure numbers.
 */
using System;
using System.Linq;
using System.Text;
using CyroRex.mPOS.Core.Models;
using CyroRex.Math.Extensions;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using CyroRex.Portos.POS.Infrastructure.Services;

namespace CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels
{
    internal class StatsRangeViewModel : ViewModelBase, IStatsRangeViewModel
    {
        private DailySalesReport dsrFrom;
        private DailySalesReport dsrTo;

        private DateTime dateFrom;
        private DateTime dateTo;
        private bool isEmpty;
        private string fiscalName;

        public StatsRangeViewModel()
        {
        }

        public string FiscalName
        {
            get { return fiscalName; }
            private set
            {
                SetValue(ref fiscalName, value);
            }
        }

        public DateTime DateFrom
        {
            get { return dateFrom; }
            private set { SetValue(ref dateFrom, value); }
        }

        public DateTime DateTo
        {
            get { return dateTo; }
            private set { SetValue(ref dateTo, value); }
        }

        public bool IsEmpty
        {
            get { return isEmpty; }
            private set { SetValue(ref isEmpty, value); }
        }

        public void SetData(IStats stats)
        {
            var recentDsrs = stats.Filter.DailySalesReports
                .OrderByDescending(i => i.OpenDate)
                .ToArray();

            var fiscalNames = recentDsrs.Select(dsr => dsr.FiscalName).Distinct().ToArray();
            // Exactly one distinct printer name is shown as it is. Several names, or none when
            // there are no reports, give the fixed text instead.
            FiscalName = fiscalNames.Length == 1 ? fiscalNames[0] : "Viaceré fiskálne tlačiarne.";
            IsEmpty = recentDsrs.Length == 0;

            if (!IsEmpty)
            {
                // After the descending sort, the last report is the oldest and the first is the
                // newest.
                dsrFrom = recentDsrs.Last();
                dsrTo = recentDsrs.First();

                DateFrom = dsrFrom.OpenDate;
                // A newest report that is still open has no close date, so the span ends at the
                // current time.
                DateTo = dsrTo.IsClosed ? dsrTo.FiscalInfo.CloseDate : DateTime.Now;                
            }
            else
            {
                // Cleared so that numbers from an earlier report set cannot carry over.
                dsrFrom = null;
                dsrTo = null;
            }
        }

        public string GetStatsExport(Principal principal)
        {
            // An empty range yields no header. This also keeps the null dsrFrom and dsrTo from
            // being read below.
            if (IsEmpty)
            {
                return string.Empty;
            }

            return new StringBuilder()
                .AppendLine()
                .AppendFormat("Fiskálna tlačiareň: {0}", fiscalName).AppendLine()
                .AppendFormat("Aktuálny dátum a čas: {0:dd.MM.yyyy HH:mm}", DateTime.Now).AppendLine()
                .AppendLine()
                .AppendFormat("Od: {0:dd.MM.yyyy HH:mm}, denná uzáv. č.{1}", DateFrom.ToLocalTime(), dsrFrom.Number).AppendLine()
                .AppendFormat("Do: {0:dd.MM.yyyy HH:mm}, denná uzáv. č.{1}", DateTo.ToLocalTime(), dsrTo.Number).AppendLine()
                .AppendLine()
                .ToString();
        }
    }
}
