/*
 * Formats int, decimal, float or double values with the numeric format string passed as the
 * converter parameter, using the binding's culture. As a MarkupExtension that returns itself, it
 * can be written inline in XAML.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace CyroRex.Portos.POS.Common.Converters
{
	public class NumberToStringFormatConverter : MarkupExtension, IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Without a string parameter "N2" is used, e.g. 3 becomes "3.00" under en-US.
			var format = (parameter as string ?? "N2");

			// Null and any unlisted type return Binding.DoNothing, which leaves the target value
			// unchanged.
			if (value == null) { return Binding.DoNothing; }

			if (value is int) { return ((int)value).ToString(format, culture); }

			if (value is decimal) { return ((decimal)value).ToString(format, culture); }

			if (value is float) { return ((float)value).ToString(format, culture); }

			if (value is double) { return ((double)value).ToString(format, culture); }

			return Binding.DoNothing;
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Maintainability", "CA1062: Sprawdź argumenty dla możliwego braku możliwości odwołania", Justification = "<Oczekujące>")]
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
			Convert(value, targetType, parameter, culture);

		public override object ProvideValue(IServiceProvider serviceProvider) => this;
	}
}
