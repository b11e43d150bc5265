/*
 * Numeric keyboard control with two display switches, ShowDecimalSeparator and
 * ShowIncrementDecrement, both false by default. It also has increment and decrement handlers that
 * add or subtract one from the number in the assigned TextBox. The constructor makes the control
 * its own DataContext, so its markup can bind to these properties directly.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Input;

namespace CyroRex.Portos.POS.Common.Controls.Keyboards
{
	/// <summary>
	/// Interaction logic for NumericKeyboard.xaml
	/// </summary>
	public partial class NumericKeyboard
	{
		public NumericKeyboard()
		{
			InitializeComponent();
			DataContext = this;
		}

		public static readonly DependencyProperty ShowDecimalSeparatorProperty = DependencyProperty.Register(nameof(ShowDecimalSeparator), typeof(bool), typeof(NumericKeyboard), new PropertyMetadata(false));

		public bool ShowDecimalSeparator
		{
			get => (bool)GetValue(ShowDecimalSeparatorProperty);
			set => SetValue(ShowDecimalSeparatorProperty, value);
		}

		public static readonly DependencyProperty ShowIncrementDecrementProperty = DependencyProperty.Register(nameof(ShowIncrementDecrement), typeof(bool), typeof(NumericKeyboard), new PropertyMetadata(false));
		public bool ShowIncrementDecrement
		{
			get => (bool)GetValue(ShowIncrementDecrementProperty);
			set => SetValue(ShowIncrementDecrementProperty, value);
		}

		protected void OnKeyIncrement(object sender, ExecutedRoutedEventArgs e) => TryModifyNumericValue(1);
		protected void OnKeyDecrement(object sender, ExecutedRoutedEventArgs e) => TryModifyNumericValue(-1);

		[SuppressMessage("ReSharper", "EqualExpressionComparison")]
		private void TryModifyNumericValue(decimal delta)
		{
			var textBox = TextBox;
			if (textBox == null) { return; }

			// A null Text is treated as "0"; empty or non-numeric text fails both parses and the
			// box is left unchanged.
			var value = textBox.Text ?? "0";
			CultureInfo culture;

			// The current UI culture is tried before the invariant one, and the culture that
			// parsed is reused for output, so "1,5" under a comma-decimal culture becomes "2,5".
			if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.CurrentUICulture, out var valueParsed))
			{
				culture = CultureInfo.CurrentUICulture;
			}
			else if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out valueParsed))
			{
				culture = CultureInfo.InvariantCulture;
			}
			else
			{
				return;
			}

			// A nonzero value between -1 and 1 stepped toward zero flips its sign instead of
			// crossing zero: 0.5 with -1 gives -0.5, while 0.5 with +1 gives 1.5.
			if (System.Math.Abs(valueParsed) < 1 && valueParsed != 0 && (valueParsed > 0 && delta < 0 || valueParsed < 0 && delta > 0))
			{
				valueParsed *= -1;
			}
			else
			{
				valueParsed += delta;
			}

			// Decimal keeps its scale through the addition, so "1.50" incremented shows "2.50".
			textBox.Text = valueParsed.ToString(culture);
		}
	}
}
