/*
 * Shows or hides an element by whether an int binding value is nonzero, applying a
 * BooleanVisibility converter parameter with the same four rules as BooleanToVisibilityConverter.
 * Only boxed ints are accepted, and conversion is one-way only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CyroRex.Portos.POS.Common.Converters
{
    public class IntegerToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, 
                              Type targetType, 
                              object parameter, 
                              CultureInfo culture)
        {
            // A null or a boxed long or short fails this test and throws a plain Exception.
            if (!(value is int))
            {
                throw new Exception("IntegerToVisibilityConverter received non-decimal value to convert.");
            }
            var intValue = (int)value;
            // A parameter of another type, such as a string, fails the cast and throws instead of
            // falling back to the default.
            var visibilityRules = (BooleanVisibility)(parameter != null ? (int)(BooleanVisibility)parameter : (int)BooleanVisibility.VisibleOnTrueCollapsedOnFalse);
            // Any nonzero counts as true: with no parameter, 0 gives Collapsed while 3 and -1 both
            // give Visible.
            var boolValue = intValue != 0;
            switch (visibilityRules)
            {
                case BooleanVisibility.VisibleOnTrueCollapsedOnFalse:
                default:
                    return boolValue ? Visibility.Visible : Visibility.Collapsed;
                case BooleanVisibility.VisibleOnTrueHiddenOnFalse:
                    return boolValue ? Visibility.Visible : Visibility.Hidden;
                case BooleanVisibility.VisibleOnFalseCollapsedOnTrue:
                    return boolValue ? Visibility.Collapsed : Visibility.Visible;
                case BooleanVisibility.VisibleOnFalseHiddenOnTrue:
                    return boolValue ? Visibility.Hidden : Visibility.Visible;
            }
        }

        public object ConvertBack(object value, 
                                  Type targetType, 
                                  object parameter, 
                                  CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public static IntegerToVisibilityConverter Instance { get; } = new IntegerToVisibilityConverter();
    }
}
