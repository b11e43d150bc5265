/*
 * Turns a PurchaseType into a fixed display label. The static Convert holds the mapping, and the
 * binding Convert calls it; Instance lets bindings share a single converter.
 */
using CyroRex.mPOS.Core.Models;
using System;
using System.Globalization;
using System.Windows.Data;

namespace CyroRex.Portos.POS.Infrastructure.Converters
{
    public class PurchaseTypeConverter : System.Windows.Data.IValueConverter
    {
        public static PurchaseTypeConverter Instance { get; } = new PurchaseTypeConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is PurchaseType purchaseType)
            {
                return Convert(purchaseType, culture);
            }

            // Binding.DoNothing leaves the target's current value untouched when the input is null
            // or not a PurchaseType.
            return Binding.DoNothing;
        }

        /// <summary>
        /// The culture argument is not used; labels are fixed, and any value not listed gets a
        /// fallback label.
        /// </summary>
        public static string Convert(PurchaseType purchaseType, CultureInfo culture)
        {
            switch (purchaseType)
            {
                case PurchaseType.Default: return "Na mieste";
                case PurchaseType.TakeAway: return "So sebou";
                case PurchaseType.Delivery: return "Rozvoz";
                default: return "Neznámy";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
