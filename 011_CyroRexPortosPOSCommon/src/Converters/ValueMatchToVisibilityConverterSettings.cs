/*
 * Holds a DesiredValue, null by default, and a BooleanVisibility rule,
 * VisibleOnTrueCollapsedOnFalse by default, as dependency properties that markup can set or bind.
 */
using System;
using System.Windows;

namespace CyroRex.Portos.POS.Common.Converters
{
    public class ValueMatchToVisibilityConverterSettings : DependencyObject
    {
        public static readonly DependencyProperty DesiredValueProperty =
            DependencyProperty.Register("DesiredValue", typeof(object), typeof(ValueMatchToVisibilityConverterSettings), new PropertyMetadata(default(object)));

        public object DesiredValue
        {
            get { return GetValue(DesiredValueProperty); }
            set { SetValue(DesiredValueProperty, value); }
        }

        public static readonly DependencyProperty BooleanVisibilityProperty =
            DependencyProperty.Register(nameof(BooleanVisibility), typeof(BooleanVisibility), typeof(ValueMatchToVisibilityConverterSettings), new PropertyMetadata(BooleanVisibility.VisibleOnTrueCollapsedOnFalse));

        public BooleanVisibility BooleanVisibility
        {
            get { return (BooleanVisibility)GetValue(BooleanVisibilityProperty); }
            set { SetValue(BooleanVisibilityProperty, value); }
        }

        public bool IsMatch(object value)
        {
            // Two nulls match; otherwise value.Equals decides, so types must agree: a boxed int 1
            // does not equal a long 1 or the string "1", which is what a value typed as XAML text
            // becomes.
            return
                value == null && DesiredValue == null ||
                value != null && value.Equals(DesiredValue);
        }
    }
}
