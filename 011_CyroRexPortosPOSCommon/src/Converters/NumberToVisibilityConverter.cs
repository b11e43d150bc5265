/*
 * Maps a numeric value to a Visibility by its sign. Null, negative, zero, one and positive each
 * have an optional setting. Any case left unset, and any non-numeric value, falls back to
 * FallbackVisibility. Int, float and double are turned into decimal so that one private overload
 * decides the case.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace CyroRex.Portos.POS.Common.Converters
{
	[SuppressMessage("ReSharper", "EqualExpressionComparison")]
	public class NumberToVisibilityConverter : MarkupExtension, IValueConverter
	{
		public Visibility? NegativeVisibility { get; set; }
		public Visibility? ZeroVisibility { get; set; }
		public Visibility? OneVisibility { get; set; }
		public Visibility? PositiveVisibility { get; set; }
		public Visibility? NullVisibility { get; set; }
		/// <summary>
		/// Not nullable, so it defaults to Visible when never set.
		/// </summary>
		public Visibility FallbackVisibility { get; set; }


		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			Visibility? result = null;
			if (value == null) { result = NullVisibility; }
			else if (value is int)
			{
				int val = (int)value;
				result = Convert(val);
			}
			else if (value is decimal)
			{
				decimal val = (decimal)value;
				result = Convert(val);
			}
			else if (value is float)
			{
				float val = (float)value;
				// Casting NaN, infinity or a float or double beyond decimal's range to decimal
				// throws OverflowException.
				result = Convert((decimal)val);
			}
			else if (value is double)
			{
				double val = (double)value;
				result = Convert((decimal)val);
			}

			return result ?? FallbackVisibility;
		}

		private Visibility? Convert(decimal value)
		{
			if (value < 0) { return NegativeVisibility; }

			if (value == 0) { return ZeroVisibility; }

			// One uses OneVisibility if set, else PositiveVisibility; fractions such as 0.5 count
			// as positive.
			if (value == 1) { return OneVisibility ?? PositiveVisibility; }

			return PositiveVisibility;
		}

		[SuppressMessage("Maintainability", "CA1062: Validate arguments of public methods", Justification = "<Pending>")]
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Convert(value, targetType, parameter, culture);

		public override object ProvideValue(IServiceProvider serviceProvider) => this;
	}
}
