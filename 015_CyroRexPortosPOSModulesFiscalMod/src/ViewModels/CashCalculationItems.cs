/*
 * Holds the full set of denomination rows for one currency and sums them into a grand total. The
 * constructor creates one item per supplied face value, in array order, and subscribes to each, so
 * any change to an item re-raises TotalAmount on the list. GetPrintOutput formats the rows and the
 * total as a fixed-width text block for a nonfiscal printout.
 */
using System;
using System.Text;
using System.Globalization;

using CyroRex.Math.Extensions;

using CyroRex.Portos.POS.Modules.FiscalModule.Resources;

using CyroRex.mPOS.Core.Models;

using Money = CyroRex.Math.Money;


namespace CyroRex.Portos.POS.Modules.FiscalModule.ViewModels
{
    public class CashCalculationItems
        : DomainObjectList<CashCalculationItem>
    {
        private readonly string currencyLabel;

        public CashCalculationItems(string currencyLabel, Decimal[] cashValues)
        {
            this.currencyLabel = currencyLabel;

            foreach (var cashValue in cashValues)
            {
                var item = new CashCalculationItem(cashValue, currencyLabel);
                // Only items created here are subscribed, so only they drive the list's
                // TotalAmount notifications.
                item.PropertyChanged += item_PropertyChanged;

                Add(item);
            }
        }

        void item_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Fires for any property an item raises, including its own TotalAmount echo, so one
            // quantity change raises TotalAmount here twice.
            RaisePropertyChanged(nameof(TotalAmount));
        }

        public Money TotalAmount
        {
            get
            {
                return Items.SumOrDefault(i => i.TotalAmount, currencyLabel);
            }
        }

        /// <summary>
        /// Each assignment raises the item's notifications, so the list total is recomputed down to
        /// zero.
        /// </summary>
        public void ClearQuantities()
        {
            foreach (CashCalculationItem item in Items)
                item.Quantity = 0;
        }

        public String GetPrintOutput()
        {
            var totalAmount = TotalAmount;
            var cashCalculationItems = Items;

            var printSb = new StringBuilder();

            printSb.AppendLine("----------------------------------------")
                        .AppendLine("         " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture))
                        .AppendLine("            M I N C O V K A")
                        .AppendLine("----------------------------------------");

            var pieces = FiscalUiMessages.cashCalculationView_lbl_pieces;
            foreach (var item in cashCalculationItems)
            {
                // Invariant culture gives a dot decimal separator; for example, face value 0.5
                // with quantity 4 prints 2.00 right-aligned in ten characters.
                var line = String.Format(CultureInfo.InvariantCulture, "{0,4} {1,3} x {2,7} {3} = {4,10:N2} {5}", item.CashValue, item.TotalAmount.CurrencyLabel, item.Quantity, pieces, item.TotalAmount.Amount, item.TotalAmount.CurrencyLabel);
                printSb.AppendLine(line);
            }

            printSb.AppendLine("----------------------------------------")
                        .AppendFormat(CultureInfo.InvariantCulture, "{0,34:N2} {1}", totalAmount.Amount, totalAmount.CurrencyLabel)
                        .AppendLine()
                        .AppendLine("----------------------------------------");

            return printSb.ToString();
        }
    }
}
