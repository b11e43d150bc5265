/*
 * Combines several boolean bindings into one Visibility, with a MultipleBooleanVisibility
 * converter parameter choosing the rule. Convert reduces the inputs to two flags, whether every
 * value is true and whether every value is false, and ConvertBooleanToVisibility maps those flags
 * to a result. The simple rules look at one flag only, so mixed inputs fall to the other state,
 * while the Else rules give mixed inputs a third state of their own.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace CyroRex.Portos.POS.Common.Converters
{
    public class MultiBooleanToVisibilityConveter : IMultiValueConverter
    {
        public object Convert(object[] values,
                              Type targetType,
                              object parameter,
                              CultureInfo culture)
        {
            // Returned early when any binding is still unset, so the element stays collapsed until
            // every source has a value.
            var resultVisibility = Visibility.Collapsed;

            if (values == null)
            {
                throw new ArgumentNullException(nameof(values));
            }

            if (values.Any(i => i == DependencyProperty.UnsetValue))
            {
                return resultVisibility;
            }

            // A null element fails both tests and throws here, unlike
            // BooleanToVisibilityConverter, which treats null as false.
            if (values.Any(val => !(val is bool) && !(val is bool?)) )
            {
                throw new ArgumentException("MultiBooleanToVisibilityConveter received non-boolean value to convert", nameof(values));
            }

            if (targetType != typeof(Visibility))
            {
                throw new ArgumentException("The target must be Visibility type", nameof(targetType));
            }

            if (parameter != null && parameter.GetType() != typeof(MultipleBooleanVisibility))
            {
                throw new ArgumentException("The parameter must be of MultipleBooleanVisibility type", nameof(parameter));
            };

            // A missing parameter means VisibleOnTrueCollapsedOnFalse.
            if (parameter == null)
            {
                parameter = MultipleBooleanVisibility.VisibleOnTrueCollapsedOnFalse;
            }

            var convertParameter = (MultipleBooleanVisibility)parameter;
            // Both flags come from All, which is true on an empty array, so with no values both
            // flags are true and the default rule shows the element. For [true, false] both flags
            // are false; for [true, true] only isTruthy is true.
            var isTruthy = values.All(value => (bool)value);
            var isFaulty = values.All(value => !(bool)value);

            return ConvertBooleanToVisibility(isTruthy, isFaulty, convertParameter);
        }

        public Visibility ConvertBooleanToVisibility(bool allTruthy,
                                                     bool allFaulty,
                                                     MultipleBooleanVisibility param)
        {
            switch (param)
            {
                case MultipleBooleanVisibility.VisibleOnTrueCollapsedOnFalse:
                // Shared with default, so an unlisted value behaves like
                // VisibleOnTrueCollapsedOnFalse; any mix of values is Collapsed.
                default:
                    return allTruthy ? Visibility.Visible : Visibility.Collapsed;
                case MultipleBooleanVisibility.VisibleOnTrueHiddenOnFalse:
                    return allTruthy ? Visibility.Visible : Visibility.Hidden;
                case MultipleBooleanVisibility.VisibleOnFalseCollapsedOnTrue:
                    // Only all-false shows the element; both [true, false] and [true, true]
                    // collapse it.
                    return allFaulty ? Visibility.Visible : Visibility.Collapsed;
                case MultipleBooleanVisibility.VisibleOnFalseHiddenOnTrue:
                    return allFaulty ? Visibility.Visible : Visibility.Hidden;

                // Else rules: all true and all false get the first two states named, and any mix
                // gets the third; e.g. [true, false] here is Visible, but [false, false] is
                // Collapsed.
                case MultipleBooleanVisibility.VisibleOnTrueCollapsedOnFalseElseVisible:
                    if (allTruthy) { return Visibility.Visible; }
                    else if (allFaulty) { return Visibility.Collapsed; }
                    return Visibility.Visible;
                case MultipleBooleanVisibility.VisibleOnTrueCollapsedOnFalseElseHidden:
                    if (allTruthy) { return Visibility.Visible; }
                    else if (allFaulty) { return Visibility.Collapsed; }
                    return Visibility.Hidden;
                case MultipleBooleanVisibility.VisibleOnTrueHiddenOnFalseElseCollapsed:
                    if (allTruthy) { return Visibility.Visible; }
                    else if (allFaulty) { return Visibility.Hidden; }
                    return Visibility.Collapsed;
                case MultipleBooleanVisibility.VisibleOnTrueHiddenOnFalseElseVisible:
                    if (allTruthy) { return Visibility.Visible; }
                    else if (allFaulty) { return Visibility.Hidden; }
                    return Visibility.Visible;

                // Mirrors the rules above: all false is Visible, all true takes the state after
                // OnTrue, and a mix takes the Else state; e.g.
                // VisibleOnFalseHiddenOnTrueElseCollapsed gives [true, true] Hidden and [true,
                // false] Collapsed.
                case MultipleBooleanVisibility.VisibleOnFalseCollapsedOnTrueElseVisible:
                    if (allFaulty) { return Visibility.Visible; }
                    else if (allTruthy) { return Visibility.Collapsed; }
                    return Visibility.Visible;
                case MultipleBooleanVisibility.VisibleOnFalseCollapsedOnTrueElseHidden:
                    if (allFaulty) { return Visibility.Visible; }
                    else if (allTruthy) { return Visibility.Collapsed; }
                    return Visibility.Hidden;
                case MultipleBooleanVisibility.VisibleOnFalseHiddenOnTrueElseCollapsed:
                    if (allFaulty) { return Visibility.Visible; }
                    else if (allTruthy) { return Visibility.Hidden; }
                    return Visibility.Collapsed;
                case MultipleBooleanVisibility.VisibleOnFalseHiddenOnTrueElseVisible:
                    if (allFaulty) { return Visibility.Visible; }
                    else if (allTruthy) { return Visibility.Hidden; }
                    return Visibility.Visible;
            }
        }

        public object[] ConvertBack(object value,
                                    Type[] targetTypes,
                                    object parameter,
                                    CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Shared instance that bindings can reference statically instead of creating their own
        /// converter.
        /// </summary>
        public static MultiBooleanToVisibilityConveter Instance { get; } = new MultiBooleanToVisibilityConveter();
    }
}
