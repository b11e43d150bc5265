/*
 * Picks a brush for a Money value from the application resources. Amounts above zero get the
 * ColorPositive resource, and zero or negative amounts get ColorNegative. Any value that is not
 * Money throws, and converting back is not supported.
 */
using CyroRex.Math;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CyroRex.Portos.POS.Infrastructure.Converters
{
    public class MoneyToBrushConverter : System.Windows.Data.IValueConverter
    {
        private const string positiveBrush = "ColorPositive";
        private const string negativeBrush = "ColorNegative";

        public static MoneyToBrushConverter Instance { get; } = new MoneyToBrushConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Money)
            {
                Money money = (Money)value;

                // The test is strictly greater than zero, so an amount of 0 is shown with the
                // negative brush.
                if (money.Amount > 0)
                {
                    return Application.Current.Resources[positiveBrush];
                }
                else
                {
                    return Application.Current.Resources[negativeBrush];
                }
            }

            throw new NotSupportedException("DecimalToBrushConverter received non-decimal value to convert.");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
