/*
 * Turns a boolean binding value into a WPF Visibility, with a BooleanVisibility converter
 * parameter choosing which state shows and whether the other state is Collapsed or Hidden. Convert
 * validates the value, the target type and the parameter, reduces the value to a plain bool, and
 * passes it to the public ConvertBooleanToVisibility mapping, which code can also call directly.
 * Conversion is one-way only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CyroRex.Portos.POS.Common.Converters
{
    public class BooleanToVisibilityConverter : IValueConverter
    {
        private const bool DefaultNullableBooleanValue = true;
        private const BooleanVisibility DefaultBooleanVisibilityValue = BooleanVisibility.VisibleOnTrueCollapsedOnFalse;

        public object Convert(object value,
                              Type targetType,
                              object parameter,
                              CultureInfo culture)
        {
            // A null value is treated as false, so under the default rule it yields Collapsed.
            if (value == null)
            {
                value = false; // input value is null, e.g: bool?
            }
            else if (!(value is bool) && !(value is bool?))
            {
                throw new NotSupportedException("BooleanToVisibilityConverter received non-boolean value to convert.");
            }

            // Checked after the value, so a non-boolean value reports NotSupportedException even
            // when the target type is also wrong.
            if (targetType != typeof(Visibility))
            {
                throw new ArgumentException("The target must be Visibility type", nameof(targetType));
            }

            // An exact type check: a string is rejected rather than parsed, so markup must supply
            // an actual BooleanVisibility value, not its name as text.
            if (parameter != null && parameter.GetType() != typeof(BooleanVisibility))
            {
                throw new ArgumentException("The parameter must be BooleanVisibility type", nameof(parameter));
            };

            bool result;
            if (value is bool?)
            {
                // When input in a bool?, null is also accepted as value to convert. If null, use default value instead.
                var boolValue = (value as bool?);
                result = boolValue == null ? DefaultNullableBooleanValue : boolValue.GetValueOrDefault();
            }
            else
            {
                // If input value is not nullable
                result = (bool)value;
            }

            // Uses the parameter when present, otherwise VisibleOnTrueCollapsedOnFalse; e.g. true
            // with no parameter gives Visible and false gives Collapsed.
            var visibilityRule = (BooleanVisibility)(parameter != null ? (int)(BooleanVisibility)parameter : (int)DefaultBooleanVisibilityValue);
            return ConvertBooleanToVisibility(result, visibilityRule);
        }

        /// <summary>
        /// Collapsed removes the element from layout, while Hidden keeps its space reserved, which
        /// is the only difference between each pair of rules.
        /// </summary>
        public Visibility ConvertBooleanToVisibility(bool val,
                                                     BooleanVisibility param)
        {
            switch (param)
            {
                case BooleanVisibility.VisibleOnTrueCollapsedOnFalse:
                // The default label shares this branch, so a BooleanVisibility value outside the
                // four named ones behaves like VisibleOnTrueCollapsedOnFalse.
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

        public object ConvertBack(object value,
                                  Type targetType,
                                  object parameter,
                                  CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Shared instance that bindings can reference statically instead of creating their own
        /// converter.
        /// </summary>
        public static BooleanToVisibilityConverter Instance { get; } = new BooleanToVisibilityConverter();
    }
}
