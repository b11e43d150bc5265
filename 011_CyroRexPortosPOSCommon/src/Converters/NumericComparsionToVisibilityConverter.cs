/*
 * Shows or hides an element by comparing two numbers supplied through a three-part multi-binding:
 * the actual value, the comparison wanted, and the value to compare against. Both numbers are
 * parsed from their text as decimals, the comparison is evaluated, and the boolean goes through
 * the BooleanVisibility converter parameter.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CyroRex.Portos.POS.Common.Converters
{
    public class NumericComparsionToVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, 
                              Type targetType, 
                              object parameter, 
                              CultureInfo culture)
        {
            if (targetType != typeof(Visibility))
            {
                throw new ArgumentException("The target must be Visibility type", nameof(targetType));
            }

            // With values [5, GreaterThan, "3"], both numbers parse, 5 > 3 is true, and
            // VisibleOnTrueCollapsedOnFalse gives Visible.
            if (values.Length != 3)
            {
                throw new ArgumentException($"3 values expected, {values.Length} received.");
            }

            // A cast, not a parse: values[1] must be a boxed NumericComparsionResult, and anything
            // else throws.
            var expectedComparsionResult = (NumericComparsionResult)values[1];
            // Required: a null parameter cannot unbox to BooleanVisibility and throws, whereas the
            // single-value converters supply a default.
            var visibility = (BooleanVisibility)parameter;

            // The parse result is ignored, so a null or non-numeric actual value counts as 0; e.g.
            // empty text compared SmallerThan 1 is true.
            decimal.TryParse(values[0]?.ToString(), out var actualValue);
            // Unlike the actual value, this one must parse or the converter throws; both parses
            // use the thread's current culture, not the culture argument.
            if (!decimal.TryParse(values[2]?.ToString(), out var valueToCompare))
            {
                throw new ArgumentException("DecimalValueToVisibilityConverter receives non-numeric value to compare");
            }

            return ConvertBooleanToVisibility(IsExpectedComparsionMatched(actualValue, valueToCompare, expectedComparsionResult), visibility);
        }

        private bool IsExpectedComparsionMatched(decimal actualValue, decimal valueToCompare, NumericComparsionResult expectedResult)
        {
            switch (expectedResult)
            {
                case NumericComparsionResult.Equal:
                    return actualValue == valueToCompare;
                case NumericComparsionResult.GreaterThan:
                    return actualValue > valueToCompare;
                case NumericComparsionResult.GreaterThanOrEqualTo:
                    return actualValue >= valueToCompare;
                case NumericComparsionResult.SmallerThan:
                    return actualValue < valueToCompare;
                case NumericComparsionResult.SmallerThanOrEqualTo:
                    return actualValue <= valueToCompare;
                default:
                    // Reached only for a NumericComparsionResult value outside the five handled.
                    throw new ArgumentOutOfRangeException(nameof(expectedResult));
            }
        }

        /// <summary>
        /// Same four rules as BooleanToVisibilityConverter, with undefined values treated as
        /// VisibleOnTrueCollapsedOnFalse.
        /// </summary>
        private Visibility ConvertBooleanToVisibility(bool val, BooleanVisibility visibilityRules)
        {
            switch (visibilityRules)
            {
                case BooleanVisibility.VisibleOnTrueCollapsedOnFalse:
                default:
                    return val ? Visibility.Visible : Visibility.Collapsed;
                case BooleanVisibility.VisibleOnTrueHiddenOnFalse:
                    return val ? Visibility.Visible : Visibility.Hidden;
                case BooleanVisibility.VisibleOnFalseCollapsedOnTrue:
                    return val ? Visibility.Collapsed : Visibility.Visible;
                case BooleanVisibility.VisibleOnFalseHiddenOnTrue:
                    return val ? Visibility.Hidden : Visibility.Visible;
            }
        }

        public object[] ConvertBack(object value, 
                                    Type[] targetTypes, 
                                    object parameter, 
                                    CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public static NumericComparsionToVisibilityConverter Instance { get; } = new NumericComparsionToVisibilityConverter();
    }
}
