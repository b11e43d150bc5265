/*
 * Turns an integer into a count phrase. The binding passes an
 * IntegerPluralizationConverterSettings object as ConverterParameter, and Convert picks one of its
 * four format strings by value and fills {0} with the number. The settings are dependency
 * properties so they can be set or bound in markup. ConvertBack just runs Convert again.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CyroRex.Portos.POS.Common.Converters
{
	/// <summary>
	/// Any of the four strings left null makes that case fall back to the bare number.
	/// </summary>
	public class IntegerPluralizationConverterSettings : DependencyObject
	{
		public static readonly DependencyProperty ZeroProperty = DependencyProperty.Register(nameof(Zero), typeof(string), typeof(IntegerPluralizationConverterSettings), new PropertyMetadata(null));
		public static readonly DependencyProperty OneProperty = DependencyProperty.Register(nameof(One), typeof(string), typeof(IntegerPluralizationConverterSettings), new PropertyMetadata(null));
		public static readonly DependencyProperty FewProperty = DependencyProperty.Register(nameof(Few), typeof(string), typeof(IntegerPluralizationConverterSettings), new PropertyMetadata(null));
		public static readonly DependencyProperty OtherProperty = DependencyProperty.Register(nameof(Other), typeof(string), typeof(IntegerPluralizationConverterSettings), new PropertyMetadata(null));

		public string Zero
		{
			get => (string)GetValue(ZeroProperty);
			set => SetValue(ZeroProperty, value);
		}

		public string One
		{
			get => (string)GetValue(OneProperty);
			set => SetValue(OneProperty, value);
		}

		public string Few
		{
			get => (string)GetValue(FewProperty);
			set => SetValue(FewProperty, value);
		}

		public string Other
		{
			get => (string)GetValue(OtherProperty);
			set => SetValue(OtherProperty, value);
		}
	}

	public class IntegerPluralizationConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A null value counts as 0; any other value must be a boxed int or the cast throws,
			// and parameter must be the settings object.
			var intValue = value != null ? (int)value : 0;
			var settings = (IntegerPluralizationConverterSettings)parameter;

			string format;
			switch (intValue)
			{
				case 0:
					format = settings.Zero;
					break;
				case 1:
					format = settings.One;
					break;
				// Only exactly 2, 3 and 4 use Few; 5 and above and every negative use Other, e.g.
				// 22 takes Other.
				case 2:
				case 3:
				case 4:
					format = settings.Few;
					break;
				default:
					format = settings.Other;
					break;
			}

			// With format "{0} items", 7 gives "7 items"; if Other is null, 7 gives just "7".
			return format == null ? intValue.ToString() : string.Format(format, intValue);
		}

		public IntegerPluralizationConverter() { }

		/// <summary>
		/// A shared instance callers can reuse instead of constructing a new one.
		/// </summary>
		public static IntegerPluralizationConverter Instance { get; } = new IntegerPluralizationConverter();

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Maintainability", "CA1062: Sprawdź argumenty dla możliwego braku możliwości odwołania", Justification = "<Oczekujące>")]
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Convert(value, targetType, parameter, culture);
	}
}
