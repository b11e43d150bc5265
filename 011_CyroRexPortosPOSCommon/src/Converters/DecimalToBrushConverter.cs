/*
 * Picks one of two application resources for a decimal binding value: the ColorPositive resource
 * when the value is above zero, otherwise the ColorNegative resource. Resources are looked up on
 * every conversion, and any non-decimal input throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CyroRex.Portos.POS.Common.Converters
{
    public class DecimalToBrushConverter : IValueConverter
    {
        /// <summary>
        /// Keys into Application.Current.Resources; if a key is absent the lookup returns null.
        /// </summary>
        private const string positiveBrush = "ColorPositive";
        private const string negativeBrush = "ColorNegative";

        public object Convert(object value, 
                              Type targetType, 
                              object parameter, 
                              CultureInfo culture)
        {
            if (value is decimal)
            {
                var val = (decimal)value;
                // Zero is not positive: 0m returns the ColorNegative resource, as does -5m, while
                // 0.01m returns ColorPositive.
                return val > 0 ?
                    Application.Current.Resources[positiveBrush] :
                    Application.Current.Resources[negativeBrush];
            }
            else
            {
                throw new NotSupportedException("DecimalToBrushConverter received non-decimal value to convert.");
            }
        }

        public object ConvertBack(object value, 
                                  Type targetType, 
                                  object parameter, 
                                  CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public static DecimalToBrushConverter Instance { get; } = new DecimalToBrushConverter();
    }
}
