/*
 * Holds the PLU sales rows shown in the statistics view, with a total quantity, a shared unit and
 * a total amount computed from them, and renders the same data as plain text 40 characters wide.
 * SetData fills every bound property at once. GetStatsExport only reads that state and starts with
 * Data.Count, so SetData is expected to run before any export.
 */
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Text;
using CyroRex.Math;
using CyroRex.Math.Extensions;
using CyroRex.Common.Extensions;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using CyroRex.Portos.POS.Modules.StatisticsModule.Models;
using CyroRex.Portos.POS.Modules.StatisticsModule.Resources;

namespace CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels
{
    public class PLUStatsViewModel : ViewModelBase, IPLUStatsViewModel
    {
        private IList<IPluStatsItem> data;
        private decimal totalQuantityAmount;
        private string totalQuantityUnit;
        private Money totalAmount;

        public PLUStatsViewModel(string title)
        {
            Title = title;
        }

        public string Title { get; private set; }

        public IList<IPluStatsItem> Data
        {
            get { return data; }
            private set
            {
                SetValue(ref data, value);
                // IsEmpty is computed from Data and has no setter of its own, so its change is
                // raised here to keep bindings in step.
                RaisePropertyChanged(nameof(IsEmpty));
            }
        }

        public decimal TotalQuantityAmount
        {
            get { return totalQuantityAmount; }
            private set { SetValue(ref totalQuantityAmount, value); }
        }

        public string TotalQuantityUnit
        {
            get { return totalQuantityUnit; }
            private set { SetValue(ref totalQuantityUnit, value); }
        }

        public Money TotalAmount
        {
            get { return totalAmount; }
            private set { SetValue(ref totalAmount, value); }
        }

        public bool IsEmpty => Data == null || Data.Count == 0;

        public void SetData(IEnumerable<IPluStatsItem> data)
        {
            // Stores a list snapshot, so Count and IsEmpty work whatever sequence type the caller
            // passed.
            Data = data.ToList();

            TotalQuantityAmount = data.Sum(i => i.Quantity);

            var units = data.Select(i => i.Unit).Distinct().ToList();
            // A unit is shown only when all rows share one. Rows in "kg" and "ks" give two
            // distinct units and an empty string, and no rows give zero units and also an empty
            // string.
            TotalQuantityUnit = units.Count == 1 ? units.First() : string.Empty;
            
            TotalAmount = data.Sum(i => i.TotalAmount).GetValueOrDefault();
        }

        public string GetStatsExport()
        {
            // Forty dashes match the Crop(40) title and the 40-column rows below.
            var separatorLine = "----------------------------------------";

            var sb = new StringBuilder();
            sb.AppendLine()
                .AppendLine()
                .AppendLine(Title.Crop(40))
                .AppendLine(separatorLine);

            if (Data.Count > 0)
            {
                var culture = CultureInfo.InvariantCulture;

                sb.AppendLine("Kód                                Názov")
                    .AppendLine("Priem.j.c.  Množstvo                Suma")
                    .AppendLine(separatorLine);

                foreach (var i in Data)
                {
                    // The first row line is '#', a 13-wide left-aligned code, a space and a
                    // 25-wide right-aligned name, which adds up to 1+13+1+25 = 40 columns.
                    var line1 = string.Format(culture, "#{0,-13} {1,25}", i.Code.ToString(culture).Crop(13), i.Name.Crop(25));
                    // The second row line is built from widths 9, 10, 3 and 15 plus three spaces,
                    // which also adds up to 40. The unit is padded to 3 characters but not
                    // cropped.
                    var line2 = string.Format(culture, "{0,9:N2} {1,10:N3} {2,-3} {3,15:N2}",
                        i.AverageUnitPrice.Amount, i.Quantity, i.Unit, i.TotalAmount.Amount);

                    sb.AppendLine(line1);
                    sb.AppendLine(line2);
                }

                // The total line reuses the row layout. "SPOLU:" is a string, so the N2 format
                // does not apply to it and it is only right-aligned in the 9-wide price column.
                var totalLine = string.Format(culture, "{0,9:N2} {1,10:N3} {2,-3} {3,15:N2}",
                    "SPOLU:", TotalQuantityAmount, TotalQuantityUnit, this.TotalAmount.Amount);

                sb.AppendLine();
                sb.AppendLine(totalLine);
            }
            else
            {
                sb.AppendLine(StatsUiMessages.lbl_data_empty_message);
            }

            return sb.ToString();
        }
    }
}
